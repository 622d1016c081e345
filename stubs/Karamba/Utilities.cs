// Stand-in for Karamba (KarambaCommon): unit settings; the base length unit is metres unless set.
namespace Karamba.Utilities
{
    public class UnitConversion
    {
        public string unit;
        public double factor;
        public UnitConversion(string unit, double factor) { this.unit = unit; this.factor = factor; }
    }

    public class UnitsConversionFactory
    {
        private static readonly UnitsConversionFactory _conv = new UnitsConversionFactory();
        public UnitConversion base_length = new UnitConversion("m", 1);
        public static UnitsConversionFactory Conv() => _conv;
    }
}
