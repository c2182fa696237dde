namespace PritaRen.Core.Models
{
    /// <summary>
    /// The transmitter's lightbar for a model: whether it is on and its two colours, "#RRGGBB".
    /// </summary>
    public class LightbarSettings
    {
        public bool Enabled { get; set; }

        public string Color0Hex { get; set; } = "#FFFFFF";

        public string Color1Hex { get; set; } = "#FFFFFF";
    }
}
