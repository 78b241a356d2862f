/*
 * Builds the hospital settings object from the first row of HOSPITALSETTINGS, turning the stored
 * appointment mode text into the enum.
 */
using System;
using System.Data;
using Cylaza.Mediware.CAS.Core;

namespace Cylaza.Mediware.CAS.Domain
{
    public class SettingsBLL
    {
        /// <summary>
        /// Reads the one row of HOSPITALSETTINGS; with no row the settings keep their defaults.
        /// </summary>
        public HospitalSettingsDto GetHospitalSettings()
        {
            // With no row, the photo folder stays null and the mode stays Time, the enum's zero
            // value.
            HospitalSettingsDto settings = new HospitalSettingsDto();
            DataTable table = Database.GetTable("SELECT HSC_WEBIMAGEPATH, HSC_APPOINTMENTMODE FROM HOSPITALSETTINGS");
            if (table.Rows.Count > 0)
            {
                settings.WebImagePath = Convert.ToString(table.Rows[0]["HSC_WEBIMAGEPATH"]);
                // Case is ignored, so 'token' gives Token; empty or other text makes Enum.Parse
                // throw.
                settings.AppointmentMode = (HospitalSettingsDto.AppointmentModes)Enum.Parse(typeof(HospitalSettingsDto.AppointmentModes), Convert.ToString(table.Rows[0]["HSC_APPOINTMENTMODE"]), true);
            }
            return settings;
        }
    }
}
