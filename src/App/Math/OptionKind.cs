/*
 * Numbers the four colour channels and the three hue, saturation and value components, from 0 to
 * 6.
 */
namespace App.Math
{
    //=========================================
    //				OptionKind
    //=========================================
    public enum OptionKind
    {
        Red = 0,
        Green = 1,
        Blue = 2,
        Alpha = 3,
        Hue = 4,
        Saturation = 5,
        Value = 6,
    }
}
