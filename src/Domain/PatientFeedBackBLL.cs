using System;
using System.Data;
using Npgsql;

namespace Cylaza.Mediware.CAS.Domain
{
    /// <summary>
    /// Patient lists for feedback entry and the recorded feedbacks. Each condition given by the
    /// page is SQL appended as it stands to the query's WHERE clause.
    /// </summary>
    public class PatientFeedBackBLL
    {
        /// <summary>
        /// Admissions with patient, bed, room type, doctor and the number of feedbacks recorded
        /// for each admission. The date is not used by the query.
        /// </summary>
        public DataTable GetInPatientListFrontDesk(DateTime date, string condition)
        {
            return Database.GetTable("SELECT PATIENT.PT_CODE AS pt_no, PATIENT.PTC_PHOTO AS PatientPhoto, " +
                "(SELECT COUNT(*) FROM PATIENTFEEDBACK WHERE PATIENTFEEDBACK.IP_NO = IPADMISS.IP_NO) AS count, " +
                "PATIENT.PTC_NAME AS PatientName, PATIENT.PTN_YEARAGE, PATIENT.PTN_MONTHAGE, PATIENT.PTN_DAYAGE, PATIENT.PTC_SEX, " +
                "DOCTOR.DOC_NAME AS DoctorName, IPADMISS.IP_NO, BED.BD_CODE AS BedNo, ROOMTYPE.RTC_NAME AS RoomType, " +
                "to_char(IPADMISS.IPD_ADMIT, 'DD/MM/YYYY') AS AdmitDate, to_char(IPADMISS.IPD_DISC, 'DD/MM/YYYY') AS DiscDate, IPADMISS.DO_CODE " +
                "FROM IPADMISS JOIN PATIENT ON PATIENT.PT_CODE = IPADMISS.PT_CODE JOIN BED ON BED.BD_CODE = IPADMISS.BD_CODE " +
                "LEFT JOIN ROOMTYPE ON ROOMTYPE.RT_CODE = BED.RT_CODE LEFT JOIN DOCTOR ON DOCTOR.DO_CODE = IPADMISS.DO_CODE " +
                "WHERE 1 = 1 " + condition + " ORDER BY IPADMISS.IP_NO");
        }

        /// <summary>
        /// Visits with patient, doctor, the department of the doctor's speciality and the number
        /// of feedbacks recorded for each visit. The date is not used by the query.
        /// </summary>
        public DataTable GetOutPatientList(DateTime date, string condition)
        {
            return Database.GetTable("SELECT PATIENT.PT_CODE AS PT_NO, PATIENT.PTC_PHOTO AS PATIENTPHOTO, " +
                "(SELECT COUNT(*) FROM PATIENTFEEDBACK WHERE PATIENTFEEDBACK.VSC_SLNO = VISITDETL.VSC_SLNO) AS count, " +
                "PATIENT.PTC_NAME AS PatientName, PATIENT.PTN_YEARAGE, PATIENT.PTN_MONTHAGE AS MONTHAGE, PATIENT.PTN_DAYAGE AS DAYAGE, PATIENT.PTC_SEX, " +
                "DOCTOR.DOC_NAME AS DoctorName, DEPARTMENT.DPC_NAME AS Department, VISITDETL.VSC_FIRST, VISITDETL.VSN_TOKEN, " +
                "to_char(VISITDETL.VSD_DATE, 'DD/MM/YYYY') AS VSD_DATE, VISITDETL.VSC_STATUS, VISITDETL.VSC_SLNO, VISITDETL.DO_CODE " +
                "FROM VISITDETL JOIN PATIENT ON PATIENT.PT_CODE = VISITDETL.PT_CODE LEFT JOIN DOCTOR ON DOCTOR.DO_CODE = VISITDETL.DO_CODE " +
                "LEFT JOIN SPECIALITY ON SPECIALITY.SP_CODE = DOCTOR.SP_CODE LEFT JOIN DEPARTMENT ON DEPARTMENT.DP_CODE = SPECIALITY.DP_CODE " +
                "WHERE 1 = 1 " + condition + " ORDER BY VISITDETL.VSC_SLNO");
        }

        /// <summary>
        /// The hospital's out-patient rights setting ("N" limits visits to the user's OPD types),
        /// or empty text when the hospital has none.
        /// </summary>
        public string GetPFOPDRoomSettings(string hoCode)
        {
            DataTable table = Database.GetTable("SELECT PFC_OPDROOMRIGHTS FROM PFSETTINGS WHERE HO_CODE = @hoCode", new NpgsqlParameter("hoCode", hoCode));
            return table.Rows.Count > 0 ? Convert.ToString(table.Rows[0][0]) : "";
        }

        /// <summary>
        /// One row per feedback of out-patient visits (type "O") or of in-patient admissions (any
        /// other type). Unless filter is "NoFilter", only admissions discharged, or visits made,
        /// from fromDate to toDate. A status beginning with "P" keeps only the feedbacks still to
        /// be filled in. A condition is added to the WHERE of the outer query over the view A.
        /// rights is 'true' when an employee linked to the user holds the admission's bed or the
        /// patient's OPD type.
        /// </summary>
        public DataTable GetFeedBackList(string userCode, DateTime fromDate, DateTime toDate, string type, string status, string reserved, string filter, string condition)
        {
            return Database.GetTable("SELECT * FROM (SELECT PATIENTFEEDBACK.PFN_SLNO AS fb_pfbSlNo, PATIENTFEEDBACK.FBN_SLNO AS fb_formSlNo, FBFORM.FBC_FORMNAME, " +
                "PATIENT.PT_CODE AS fb_PtNo, PATIENT.PTC_ALIAS AS fb_AliasName, PATIENT.PTC_NAME AS fb_PtName, PATIENT.PTC_PHOTO AS PATIENTPHOTO, " +
                "PATIENT.PTN_YEARAGE AS YearAge, PATIENT.PTN_MONTHAGE AS MonthAge, PATIENT.PTN_DAYAGE AS DayAge, PATIENT.PTC_SEX AS Sex, " +
                "PATIENTFEEDBACK.PFC_TYPE AS fb_Type, IPADMISS.IP_NO AS fb_IpNo, " +
                "to_char(COALESCE(VISITDETL.VSD_DATE, IPADMISS.IPD_ADMIT), 'DD/MM/YYYY') AS consultOrDischDate, " +
                "IPADMISS.IPD_DISC AS DISC_DATE, to_char(IPADMISS.IPD_DISC, 'DD/MM/YYYY') AS fb_DiscDate, PATIENT.PTC_MOBILE AS fb_PtMob, " +
                "PATIENTFEEDBACK.PFC_PENDSTATUS AS fb_PendStatus, PATIENTFEEDBACK.PFC_ACTIONSTATUS AS fb_ActionStatus, " +
                "PATIENTFEEDBACK.PFC_CANCSTATUS AS fb_CancStatus, PATIENTFEEDBACK.PFC_CLOSEDSTATUS AS fb_ClosedStatus, " +
                "CASE WHEN EXISTS (SELECT 1 FROM PFROOMRIGHTS JOIN USEREMPLINK ON USEREMPLINK.EM_CODE = PFROOMRIGHTS.EM_CODE " +
                "WHERE USEREMPLINK.US_CODE = @userCode AND PFROOMRIGHTS.BD_CODE = IPADMISS.BD_CODE) " +
                "OR EXISTS (SELECT 1 FROM OPDMASTER JOIN PFOPDTYPERIGHTS ON PFOPDTYPERIGHTS.OPDC_CODE = OPDMASTER.OPDC_CODE " +
                "JOIN USEREMPLINK ON USEREMPLINK.EM_CODE = PFOPDTYPERIGHTS.EM_CODE WHERE USEREMPLINK.US_CODE = @userCode AND OPDMASTER.PTC_CODE = VISITDETL.PT_CODE) " +
                "THEN 'true' ELSE 'false' END AS rights, " +
                "to_char(PATIENTFEEDBACK.PFD_EDITDATE, 'DD/MM/YYYY') AS fb_editDate, to_char(PATIENTFEEDBACK.PFD_DATE, 'DD/MM/YYYY') AS feedbackDAte " +
                "FROM PATIENTFEEDBACK JOIN PATIENT ON PATIENT.PT_CODE = PATIENTFEEDBACK.PT_CODE LEFT JOIN FBFORM ON FBFORM.FBN_SLNO = PATIENTFEEDBACK.FBN_SLNO " +
                "LEFT JOIN IPADMISS ON IPADMISS.IP_NO = PATIENTFEEDBACK.IP_NO LEFT JOIN VISITDETL ON VISITDETL.VSC_SLNO = PATIENTFEEDBACK.VSC_SLNO " +
                "WHERE (CASE WHEN @type = 'O' THEN VISITDETL.VSC_SLNO ELSE IPADMISS.IP_NO END) IS NOT NULL " +
                "AND (@noFilter OR COALESCE(IPADMISS.IPD_DISC, VISITDETL.VSD_DATE) BETWEEN @fromDate::date AND @toDate::date) " +
                "AND (NOT @pending OR PATIENTFEEDBACK.PFC_PENDSTATUS = 'Y')) A WHERE 1 = 1" +
                (string.IsNullOrEmpty(condition) ? "" : " AND " + condition) + " ORDER BY A.fb_pfbSlNo",
                new NpgsqlParameter("userCode", userCode), new NpgsqlParameter("type", type ?? ""),
                new NpgsqlParameter("noFilter", filter == "NoFilter"), new NpgsqlParameter("fromDate", fromDate), new NpgsqlParameter("toDate", toDate),
                new NpgsqlParameter("pending", status != null && status.StartsWith("P")));
        }
    }
}
