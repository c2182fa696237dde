namespace PritaRen.Core.Models
{
    /// <summary>
    /// One model's settings as stored and sent to the CP.
    /// </summary>
    public class Model
    {
        public string Name { get; set; }
    }
}
