namespace CommonFunction
{
    /// <summary>
    /// A stock movement type: its code, whether it adds to (+) or takes from (-) the stock, and its
    /// name.
    /// </summary>
    public class TrisType
    {
        public string Code;
        public string Sign;
        public string Text;

        public TrisType(string code, string sign, string text)
        {
            Code = code;
            Sign = sign;
            Text = text;
        }
    }
}
