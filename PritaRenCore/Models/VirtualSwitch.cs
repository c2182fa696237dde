namespace PritaRen.Core.Models
{
    /// <summary>
    /// A switch of the screen that the CP treats as a control: ID is the CP's virtual switch
    /// (0 to 5, the VirtualSwitch_0..5 controls), ShortName the name the switch list shows.
    /// </summary>
    public class VirtualSwitch
    {
        public int ID { get; set; }

        public string ShortName { get; set; }
    }
}
