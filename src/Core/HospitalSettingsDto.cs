namespace Cylaza.Mediware.CAS.Core
{
    /// <summary>
    /// The hospital's settings that the pages read: the folder of patient photos and how
    /// appointments are given.
    /// </summary>
    public class HospitalSettingsDto
    {
        public enum AppointmentModes
        {
            Time,
            Token
        }

        public string WebImagePath { get; set; }

        public AppointmentModes AppointmentMode { get; set; }
    }
}
