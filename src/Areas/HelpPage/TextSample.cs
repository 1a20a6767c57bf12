namespace ReqRespTagDetails.Areas.HelpPage
{
    /// <summary>
    /// A sample shown on the help page as plain text.
    /// </summary>
    public class TextSample
    {
        public TextSample(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
