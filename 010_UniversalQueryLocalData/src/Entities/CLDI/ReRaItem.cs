/*
 * Pairs region and raion numbers with a six-digit code derived from them, and only Get creates
 * instances.
 */
namespace UniversalQuery.LocalData.Entities.CLDI
{
    public class ReRaItem : ICoded, IEntity
    {
        public static string GetCode(int reg, int rai)
        {
            // Adding 1000000 pads the number with zeros, and then the leading digit is dropped.
            // For example, reg 12 and rai 34 give 1012034, so the code is "012034". Each part fits
            // only in the range 0–999.
            return (1000000 + 1000*reg + rai).ToString().Substring(1, 6);
        }

        public static ReRaItem Get(int reg, int rai)
        {
            return new ReRaItem()
                       {
                           Reg = reg,
                           Rai = rai,
                           Code = GetCode(reg, rai)
                       };
        }

        private ReRaItem()
        {
        }

        public int Reg { get; set; }

        public int Rai { get; set; }

        public string Code { get; set; }
    }
}
