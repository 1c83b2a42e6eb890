using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// Sliders of the effect and speaker pages; they take the plain Slider's value, range and
    /// ValueChanged.
    /// </summary>
    public class CTSlider : Slider
    {
    }

    public class CTHSlider : Slider
    {
    }
}
