-- The database side of the Oracle stand-in (stubs/OracleClient), loaded by run.sh into PostgreSQL.
-- It can be loaded again: what it creates is created only when missing.

-- The bank's tags.
CREATE TABLE IF NOT EXISTS tags (
    tag_id     text PRIMARY KEY,
    tid        text NOT NULL,
    veh_reg_no text NOT NULL UNIQUE
);
INSERT INTO tags (tag_id, tid, veh_reg_no) VALUES
    ('34161FA820328E400A1A7D20', 'E2801170200014D36C4D0A20', 'KA01AB1234'),
    ('34161FA820328E400A1A7D21', 'E2801170200014D36C4D0A21', 'MH12CD5678'),
    ('34161FA820328E400A1A7D22', 'E2801170200014D36C4D0A22', 'TN09GH4321'),
    ('34161FA820328E400A1A7D99', 'E2801170200014D36C4D0A99', 'DL03EF9999')
ON CONFLICT DO NOTHING;

-- The bank's organisation settings for the request's Head and Txn.
CREATE TABLE IF NOT EXISTS org_settings (
    ver      text NOT NULL,
    org_id   text NOT NULL,
    note     text NOT NULL,
    ref_id   text NOT NULL,
    ref_url  text NOT NULL,
    txn_type text NOT NULL
);
INSERT INTO org_settings (ver, org_id, note, ref_id, ref_url, txn_type)
SELECT '1.0', 'BANK', 'Tag details', 'REF', 'http://bank.example/tag', 'FETCH'
WHERE NOT EXISTS (SELECT 1 FROM org_settings);

CREATE SEQUENCE IF NOT EXISTS msg_id_seq;
CREATE SEQUENCE IF NOT EXISTS txn_id_seq;

-- procToGetTagXMLData: the request data for a tag, found by tag id or by registration number,
-- with a new message id and transaction id and the current timestamp.
CREATE OR REPLACE FUNCTION get_tag_xml_data(p_tag_id text DEFAULT NULL, p_veh_regno text DEFAULT NULL)
RETURNS TABLE (h_ver text, txn_ts text, org_id text, mdgid text, txn_id text, note text, refid text,
               refurl text, type text, org_txnid text, tid text, vehicleregno text, tagid text)
LANGUAGE sql AS $$
    SELECT o.ver, to_char(now(), 'YYYY-MM-DD"T"HH24:MI:SS'), o.org_id,
           o.org_id || lpad(nextval('msg_id_seq')::text, 10, '0'),
           o.org_id || lpad(nextval('txn_id_seq')::text, 10, '0'),
           o.note, o.ref_id, o.ref_url, o.txn_type, '', t.tid, t.veh_reg_no, t.tag_id
    FROM (SELECT * FROM tags WHERE tag_id = p_tag_id OR veh_reg_no = p_veh_regno
          ORDER BY tag_id = p_tag_id DESC LIMIT 1) t
    CROSS JOIN (SELECT * FROM org_settings LIMIT 1) o
$$;

-- The exchanges with the switch.
CREATE TABLE IF NOT EXISTS tag_details (
    sl_no            serial PRIMARY KEY,
    ver              text,
    ts               text,
    orgid            text,
    msgid            text,
    txn_ts           text,
    orgtxnid         text,
    txn_id           text,
    tag_id           text,
    veh_reg_no       text,
    tid              text,
    veh_class        text,
    tag_status       text,
    exccode          text,
    comvehicle       text,
    reqs_timestamp   text,
    resp_code        text,
    resp_result      text,
    resp_time_stamp  text,
    req_xml_path     text,
    resp_xml_path    text,
    saved_at         timestamp NOT NULL DEFAULT now()
);

-- procToInsertDetails: stores one exchange and returns its serial number in p_out.
CREATE OR REPLACE FUNCTION insert_tag_details(
    p_ver text, p_ts text, p_orgid text, p_msgid text, p_txn_ts text, p_orgtxnid text,
    p_reqs_timestamp text, p_resp_code text, p_resp_result text, p_resp_time_stamp text,
    p_req_xml_path text, p_resp_xml_path text, p_txn_id text,
    p_tag_id text DEFAULT '', p_veh_reg_no text DEFAULT '', p_tid text DEFAULT '', p_veh_class text DEFAULT '',
    p_tag_status text DEFAULT '', p_exccode text DEFAULT '', p_comvehicle text DEFAULT '',
    OUT p_out integer)
LANGUAGE sql AS $$
    INSERT INTO tag_details (ver, ts, orgid, msgid, txn_ts, orgtxnid, txn_id, tag_id, veh_reg_no, tid, veh_class,
                             tag_status, exccode, comvehicle, reqs_timestamp, resp_code, resp_result,
                             resp_time_stamp, req_xml_path, resp_xml_path)
    VALUES (p_ver, p_ts, p_orgid, p_msgid, p_txn_ts, p_orgtxnid, p_txn_id, p_tag_id, p_veh_reg_no, p_tid, p_veh_class,
            p_tag_status, p_exccode, p_comvehicle, p_reqs_timestamp, p_resp_code, p_resp_result,
            p_resp_time_stamp, p_req_xml_path, p_resp_xml_path)
    RETURNING sl_no
$$;

-- The values that ExecuteConfigValue reads through Query.xml's GetConfigValue.
CREATE TABLE IF NOT EXISTS app_config (
    config_desc  text PRIMARY KEY,
    config_value text NOT NULL
);
INSERT INTO app_config (config_desc, config_value) VALUES ('SwitchTimeoutSeconds', '30')
ON CONFLICT DO NOTHING;
