/*
 * Builds HTML fragments for a patient-feedback dashboard and writes them straight to the response
 * for AJAX callers. Page_Load reads Mode and hands the request to a builder. FB_GetPatientsList
 * asks PatientFeedBackBLL for one patient list chosen by Type, renders it as a table, and then
 * appends a summary panel of feedback counts. Request and session values are put into SQL filter
 * text only after EscapeSqlLiteral doubles their quotes, and most database values are put into
 * markup only after EncodeHtml encodes them. Session keys UserCode and HoCode must be set before a
 * call. Any exception is logged and not rethrown, so a failed call writes no fragment.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Cylaza.Mediware.CAS.Domain;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Web.SessionState;
using System.Text;
using System.Web.UI.DataVisualization;
using System.Web.UI.DataVisualization.Charting;
using Microsoft.VisualBasic;

public partial class PFAjaxRequest : System.Web.UI.Page, IRequiresSessionState
{
    /// <summary>
    /// Converts any value to text and doubles each single quote, so the value stays inside one
    /// quoted SQL literal; for example O'Neil becomes O''Neil.
    /// </summary>
    static string EscapeSqlLiteral(object value)
    {
        return Convert.ToString(value).Replace("'", "''");
    }

    /// <summary>
    /// Converts the value to text before HTML-encoding it, so a DBNull column gives an empty string
    /// and characters such as &lt;, &amp; or ' in names cannot break the surrounding tag or
    /// attribute.
    /// </summary>
    static string EncodeHtml(object value)
    {
        return HttpUtility.HtmlEncode(Convert.ToString(value));
    }

    /// <summary>
    /// Answers the request with the fragment that Mode names.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Mode selects the builder; a missing or unknown Mode matches no case, so no fragment is
        // built.
        switch (Request["Mode"])
        {
            case "FB_GetPatientsList":
                FB_GetPatientsList(Request["FDate"], Request["Type"], Request["OPD"], Request["Dept"]);
                break;
            case "FB_GetFeedBacks":
                // Forwards the date range, type, status and the two checkbox values to
                // FB_GetFeedBacks for the feedback listing.
                FB_GetFeedBacks(Request["FDate"], Request["TDate"], Request["Type"], Request["Status"], Request["chkPending"], Request["chkCompleted"]);
                break;
        }
    }

    /// <summary>
    /// Maps a sex code from a row to the text shown after the slash in the Age/Gender cell, using a
    /// new GenFunction on each call.
    /// </summary>
    string GetGender(string code)
    {
        return new GenFunction().GetGender(code);
    }

    /// <summary>
    /// Registers the script under the fixed key "RunScript". ClientScript keeps one script per type
    /// and key, so a second call in the same request is ignored.
    /// </summary>
    void RunScript(string script, bool addScriptTags)
    {
        ClientScript.RegisterStartupScript(GetType(), "RunScript", script, addScriptTags);
    }

    /// <summary>
    /// Renders one patient table for Type, then the summary panel, and writes both as one fragment.
    /// The date range is read from Request["FDate"] and Request["TDate"] rather than from the
    /// parameters.
    /// </summary>
    void FB_GetPatientsList(string FromDate, string Type, string OPD, string Dept, bool HideAction = false)
    {
        // Both dates start at DateTime.MinValue and are replaced by the parsing below before any
        // query uses them.
        DateTime FDate = new DateTime();
        DateTime TDate = new DateTime();
        GenFunction GeneFun = new GenFunction();
        Cylaza.Mediware.CAS.Domain.SettingsBLL objSett = new SettingsBLL();
        Cylaza.Mediware.CAS.Core.HospitalSettingsDto HosptSettDto = new Cylaza.Mediware.CAS.Core.HospitalSettingsDto();
        Cylaza.Mediware.CAS.Domain.PatientFeedBackBLL pfBLL = new Cylaza.Mediware.CAS.Domain.PatientFeedBackBLL();
        try
        {
            // An empty FDate, or one that does not match dd/MM/yyyy (for example a month-first
            // string that ConvertToDate rejects), falls back to today rather than failing the
            // request.
            if (string.IsNullOrEmpty(Request["FDate"]))
                FDate = DateTime.Today;
            else if (!GeneFun.ConvertToDate(Request["FDate"], ref FDate, "dd/MM/yyyy"))
                FDate = DateTime.Today;

            // strBill gathers the whole fragment. strFilter holds the data-* attribute text for
            // one row at a time and is cleared between rows.
            StringBuilder strBill = new StringBuilder();
            string strFilter = "";
            // With both dates missing, the range becomes today from 00:00:00 to 23:59:59 wherever
            // a case uses both bounds.
            if (string.IsNullOrEmpty(Request["TDate"]))
                TDate = DateTime.Today;
            else if (!GeneFun.ConvertToDate(Request["TDate"], ref TDate, "dd/MM/yyyy"))
                TDate = DateTime.Today;

            // Each list kind has its own table, and only the one that matches Type is filled. The
            // others stay empty.
            DataTable dtOutPatientList = new DataTable();
            DataTable dtInPatList = new DataTable();
            DataTable dtDisPatList = new DataTable();
            // cnt numbers the rendered rows in the Sl# column and, when it is still 0 after a
            // loop, triggers the empty-list row.
            int cnt = 0;
            // Settings are read once per call and supply WebImagePath for photo URLs and
            // AppointmentMode for the optional Token column.
            HosptSettDto = objSett.GetHospitalSettings();
            // A Type outside I, O, DP and D renders no list, but the summary panel below is still
            // built and written.
            switch (Type)
            {
                case "I":
                    // Admitted patients: the filter keeps admissions with no discharge date whose
                    // bed appears in PFROOMRIGHTS for an employee linked to the session user
                    // through USEREMPLINK. Only FDate is passed, so TDate does not limit this
                    // list.
                    dtInPatList = pfBLL.GetInPatientListFrontDesk(FDate, " AND  IPADMISS.IPD_DISC is   null AND  BED.BD_CODE in(SELECT BD_CODE FROM PFROOMRIGHTS WHERE EM_CODE in (SELECT EM_CODE FROM USEREMPLINK WHERE US_CODE = '" + EscapeSqlLiteral(Session["UserCode"]) + "' ) )");
                    strBill.AppendLine("<div id='DivDashBoardIP' class='LGShadow' >");
                    // Within this case Type is "I", so the In Patient heading is the one written.
                    if (Type == "O")
                    {
                        strBill.AppendLine("   <h1> <span class='SelList'>Out Patient</span>  </h1>");
                    }
                    else if (Type == "I")
                    {
                        strBill.AppendLine("   <h1> <span class='SelList'>In Patient</span>  </h1>");
                    }
                    // Header cells alternate data columns with &nbsp; spacer columns, and each row
                    // below must emit its cells in the same order so the columns line up.
                    strBill.AppendLine("   \t<div id='DivInPatListPending' style='width: 100%; '>");
                    strBill.AppendLine("    <table width='100%'  border='0' cellspacing='0' cellpadding='0' class='CommonTable' id='tblIpList' >");
                    strBill.AppendLine("    <thead>");
                    strBill.AppendLine("      <tr>");
                    strBill.AppendLine("        <th>&nbsp;</th>");
                    strBill.AppendLine("        <th align='left'>Sl#</th>");
                    strBill.AppendLine("        <th>&nbsp;</th>");
                    strBill.AppendLine("        <th>Patient ID</th>");
                    strBill.AppendLine("        <th>&nbsp;</th>");
                    strBill.AppendLine("        <th>&nbsp;</th>");
                    strBill.AppendLine("        <th style='white-space:initial;'>Patient Name </th>");
                    strBill.AppendLine("        <th>&nbsp;</th>");
                    strBill.AppendLine("        <th style='white-space:initial;'>Age/Gender</th>");
                    strBill.AppendLine("        <th style='min-width: 100px;'>Doctor</th>");
                    strBill.AppendLine("        <th>&nbsp;</th>");
                    strBill.AppendLine("        <th>IP #</th>");
                    strBill.AppendLine("        <th>&nbsp;</th>");
                    strBill.AppendLine("        <th style=''>Bed #</th>");
                    strBill.AppendLine("        <th>&nbsp;</th>");
                    strBill.AppendLine("        <th style=''>Room Type</th>");
                    strBill.AppendLine("        <th>&nbsp;</th>");
                    strBill.AppendLine("        <th style=' white-space:initial;'>Admitted Date</th>");
                    strBill.AppendLine("        <th>&nbsp;</th>");
                    strBill.AppendLine("        <th style=''>Enter Feedback</th>");
                    strBill.AppendLine("        <th>&nbsp;</th>");




                    strBill.AppendLine("      </tr>");
                    strBill.AppendLine("     </thead>");

                    cnt = 0;
                    // Select() with no filter expression returns every row, so every admitted
                    // patient the query returned gets a row.
                    foreach (DataRow dr in dtInPatList.Select())
                    {
                        cnt += 1;
                        strBill.AppendLine("<tr>");
                        // The chkList class marks the row's selection checkbox for client script;
                        // the D list uses only the chk class.
                        strBill.AppendLine("<td>  <input id='chkTick' class='chk chkList'  !important;' type='checkbox' /></td>");
                        strBill.AppendLine("<td>" + cnt + "</td>");
                        strBill.AppendLine("<td></td>");
                        // The pt_No id lets client script find the patient number in a row.
                        strBill.AppendLine("<td id='pt_No' style=' white-space:initial;'>" + EncodeHtml(dr["pt_no"]) + "</td>");
                        strBill.AppendLine("<td></td>");
                        strBill.AppendLine("<td></td>");
                        // The photo cell is left open, so the patient name appended next lands in
                        // the same cell. A DBNull photo shows the placeholder image; otherwise the
                        // encoded file name is joined to WebImagePath under /PatientPhoto/.
                        if (Information.IsDBNull(dr["PatientPhoto"]))
                            strBill.AppendLine("<td style=''><img src='../img/nophoto.png' class='PInfoTd' style='width:20px;' id='imgPatient'/>");
                        else
                            strBill.AppendLine("<td style=' max-width: 100px; text-overflow:ellipsis;white-space: no-wrap;'><img src='" + HosptSettDto.WebImagePath + "/PatientPhoto/" + EncodeHtml(dr["PatientPhoto"]) + "' class='PInfoTd' style='width:20px;vertical-align: bottom;' id='imgPatient'/>");
                        // The count column is compared as text. "0" shows the name alone; any
                        // other value, such as 2, shows the name with a round badge holding that
                        // number.
                        if (Convert.ToString(dr["count"]) == "0")
                        {
                            strBill.AppendLine(EncodeHtml(dr["PatientName"]) + "</td>");
                        }
                        else
                            strBill.AppendLine(EncodeHtml(dr["PatientName"]) + @"&nbsp;<span class='UserName' style='border-radius:10px 10px 10px 10px;vertical-align: super;padding-right: 10px;margin-left:10px'>" + EncodeHtml(dr["count"]) + "</span></td>");
                        string yrDet = "";
                        if (!Information.IsDBNull(dr["PTN_YEARAGE"]) && Convert.ToDouble(dr["PTN_YEARAGE"]) > 0)
                            yrDet = "<span style='color:orangered;white-space:initial;'>" + dr["PTN_YEARAGE"] + "</span>" + "Y ";

                        if (!Information.IsDBNull(dr["PTN_MONTHAGE"]) && Convert.ToDouble(dr["PTN_MONTHAGE"]) > 0)
                            yrDet = yrDet + "<span style='color:orangered;white-space:initial;'>" + dr["PTN_MONTHAGE"] + "</span>" + "M ";

                        if (!Information.IsDBNull(dr["PTN_DAYAGE"]) && Convert.ToDouble(dr["PTN_DAYAGE"]) > 0)
                            yrDet = yrDet + "<span style='color:orangered;white-space:initial;'>" + dr["PTN_DAYAGE"] + "</span>" + "D";

                        strBill.AppendLine("<td></td>");    
                        // The gender text follows the age after " / ". A row with only days, such
                        // as 5, shows 5D / and then the gender.
                        strBill.AppendLine("<td style=''>" + yrDet + " / " + GetGender(dr["PTC_SEX"].ToString()) + "</td>");
                        // A doctor cell is prefixed with "Dr." only when DoctorName is not DBNull;
                        // otherwise an empty cell keeps the column count.
                        strBill.AppendLine(!Information.IsDBNull(dr["DoctorName"]) ? "<td style='max-width: 100px; text-overflow:ellipsis;' >Dr. " + EncodeHtml(dr["DoctorName"]) + "</td>" : "<td ></td>");
                        strBill.AppendLine("<td></td>");
                        // The ip_No id marks the admission number for client script.
                        strBill.AppendLine("<td id='ip_No' style=' white-space:initial;'>" + EncodeHtml(dr["IP_NO"]) + "</td>");
                        strBill.AppendLine("<td></td>");
                        strBill.AppendLine("<td style=''>" + EncodeHtml(dr["BedNo"]) + "</td>");
                        strBill.AppendLine("<td></td>");
                        strBill.AppendLine("<td style=''>" + EncodeHtml(dr["RoomType"]) + "</td>");
                        strBill.AppendLine("<td></td>");
                        // The admit_Date id marks the admission date cell for client script.
                        strBill.AppendLine("<td id='admit_Date' style=' '>" + EncodeHtml(dr["AdmitDate"]) + "</td>");
                        strBill.AppendLine("<td></td>");
                        // The row's identifiers are gathered as data-* attributes for the hidden
                        // cancel image: patient, IP number, admit date and doctor. data-vscSlNo
                        // stays empty because inpatients have no visit serial here.
                        strFilter = "";
                        strFilter = strFilter + "data-ptno='" + EncodeHtml(dr["pt_no"]) + "' ";
                        strFilter = strFilter + "data-ipno='" + EncodeHtml(dr["IP_NO"]) + "' ";
                        strFilter = strFilter + "data-adDate='" + EncodeHtml(dr["AdmitDate"]) + "' ";
                        strFilter = strFilter + "data-vscSlNo='' ";
                        strFilter = strFilter + "data-doCode='" + EncodeHtml(dr["DO_CODE"]) + "' ";
                        // The Feedback Entry button carries no data of its own; the row's
                        // identifiers sit on the image in the next cell.
                        strBill.AppendLine("<td ><input type='button' style='font-weight: normal;left: 0px; '  class='Attach NewButton'   id='Attach' value='Feedback Entry' /></td>");
                        // The cancel image starts hidden with display:none and holds the data-*
                        // attributes built above.
                        strBill.AppendLine("<td  ><img src='../Img/Clear.png' style='display:none' class='PLink' " + strFilter + " title='Cancel Patient Feedback'></td>");
                        strFilter = "";

                        strBill.AppendLine("</tr>");
                    }
                    // With no rows, one message row spans 19 columns so the table still shows a
                    // body.
                    if (cnt == 0)
                    {
                        strBill.AppendLine("<tr>");
                        strBill.AppendLine("<td colspan='19' style='text-align:center;white-space:initial;'>No In Patients !</td>");
                        strBill.AppendLine("</tr>");
                    }
                    // Closes the table body, the table, and the two containers opened at the start
                    // of this case.
                    strBill.AppendLine("     </tbody >");
                    strBill.AppendLine("      </table>");
                    strBill.AppendLine("    </div>");
                    strBill.AppendLine(" </div>");
                    break;
                case "O":

                    // The room setting for the session's HoCode replaces the initial "N" straight
                    // away. A result of "N" adds the user's OPD-type rights to every outpatient
                    // filter below. A missing HoCode makes ToString throw, and the catch block
                    // logs it.
                    String strVisit = "N";
                    strVisit = pfBLL.GetPFOPDRoomSettings(Session["HoCode"].ToString());

                    // The dates are parsed again with the same fallback rule as above, so the
                    // values do not change.
                    if (string.IsNullOrEmpty(Request["FDate"]))
                        FDate = DateTime.Today;
                    else if (!GeneFun.ConvertToDate(Request["FDate"], ref FDate, "dd/MM/yyyy"))
                        FDate = DateTime.Today;

                    if (string.IsNullOrEmpty(Request["TDate"]))
                        TDate = DateTime.Today;
                    else if (!GeneFun.ConvertToDate(Request["TDate"], ref TDate, "dd/MM/yyyy"))
                        TDate = DateTime.Today;


                    // "..Select.." stands for no choice, which gives four branches: both chosen,
                    // OPD only, department only, or neither. Every branch keeps visits from FDate
                    // 00:00:00 to TDate 23:59:59 through Oracle to_date. The dates are formatted
                    // with the invariant culture so the text always matches dd/MM/yyyy.
                    if (OPD != "..Select.." && Dept != "..Select..")
                    {
                        // With the setting "N", patients must have an OPDMASTER row of the chosen
                        // OPD type, and that type must be in PFOPDTYPERIGHTS for the user's linked
                        // employee. Any other setting drops the OPD condition and keeps only the
                        // department test on the doctor's speciality.
                        if (strVisit == "N")
                            dtOutPatientList = pfBLL.GetOutPatientList(FDate, " AND  visitdetl.vsd_date between to_date('" + FDate.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + " 00:00:00','dd/MM/yyyy hh24:mi:ss') and  to_date('" + TDate.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + " 23:59:59','dd/MM/yyyy hh24:mi:ss')  AND PATIENT.PT_CODE in (SELECT PTC_CODE FROM OPDMASTER WHERE OPDC_CODE='" + EscapeSqlLiteral(OPD) + @"' AND OPDC_CODE IN (SELECT OPDC_CODE FROM PFOPDTYPERIGHTS WHERE EM_CODE IN (SELECT EM_CODE FROM USEREMPLINK WHERE US_CODE = '" + EscapeSqlLiteral(Session["UserCode"]) + @"'    )))   AND DOCTOR.SP_CODE in (SELECT SP_CODE from speciality where SPECIALITY.DP_CODE ='" + EscapeSqlLiteral(Dept) + @"')");
                        else
                            dtOutPatientList = pfBLL.GetOutPatientList(FDate, " AND  visitdetl.vsd_date between to_date('" + FDate.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + " 00:00:00','dd/MM/yyyy hh24:mi:ss') and  to_date('" + TDate.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + " 23:59:59','dd/MM/yyyy hh24:mi:ss')  AND DOCTOR.SP_CODE in (SELECT SP_CODE from speciality where SPECIALITY.DP_CODE ='" + EscapeSqlLiteral(Dept) + @"')");
                    }
                    else if (OPD != "..Select..")
                    {
                        // With OPD chosen but no department, a setting other than "N" leaves only
                        // the date range, so the chosen OPD then has no effect.
                        if (strVisit == "N")
                            dtOutPatientList = pfBLL.GetOutPatientList(FDate, " AND  visitdetl.vsd_date between to_date('" + FDate.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + " 00:00:00','dd/MM/yyyy hh24:mi:ss') and  to_date('" + TDate.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + " 23:59:59','dd/MM/yyyy hh24:mi:ss') AND PATIENT.PT_CODE in (SELECT PTC_CODE FROM OPDMASTER WHERE OPDC_CODE='" + EscapeSqlLiteral(OPD) + @"' AND OPDC_CODE IN (SELECT OPDC_CODE FROM PFOPDTYPERIGHTS WHERE EM_CODE IN (SELECT EM_CODE FROM USEREMPLINK WHERE US_CODE = '" + EscapeSqlLiteral(Session["UserCode"]) + @"'    )))   ");
                        else
                            dtOutPatientList = pfBLL.GetOutPatientList(FDate, " AND  visitdetl.vsd_date between to_date('" + FDate.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + " 00:00:00','dd/MM/yyyy hh24:mi:ss') and  to_date('" + TDate.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + " 23:59:59','dd/MM/yyyy hh24:mi:ss')");
                    }
                    else if (Dept != "..Select..")
                    {
                        // With only a department chosen and the setting "N", patients are limited
                        // to any OPD type the user has rights to, not one specific type.
                        if (strVisit == "N")
                            dtOutPatientList = pfBLL.GetOutPatientList(FDate, " AND  visitdetl.vsd_date between to_date('" + FDate.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + " 00:00:00','dd/MM/yyyy hh24:mi:ss') and  to_date('" + TDate.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + " 23:59:59','dd/MM/yyyy hh24:mi:ss') AND PATIENT.PT_CODE in (SELECT PTC_CODE FROM OPDMASTER WHERE  OPDC_CODE IN (SELECT OPDC_CODE FROM PFOPDTYPERIGHTS WHERE EM_CODE IN (SELECT EM_CODE FROM USEREMPLINK WHERE US_CODE = '" + EscapeSqlLiteral(Session["UserCode"]) + @"'    )))   AND DOCTOR.SP_CODE in (SELECT SP_CODE from speciality where SPECIALITY.DP_CODE ='" + EscapeSqlLiteral(Dept) + @"')");
                        else
                            dtOutPatientList = pfBLL.GetOutPatientList(FDate, " AND  visitdetl.vsd_date between to_date('" + FDate.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + " 00:00:00','dd/MM/yyyy hh24:mi:ss') and  to_date('" + TDate.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + " 23:59:59','dd/MM/yyyy hh24:mi:ss') AND DOCTOR.SP_CODE in (SELECT SP_CODE from speciality where SPECIALITY.DP_CODE ='" + EscapeSqlLiteral(Dept) + @"')");
                    }
                    else
                    {
                        // With nothing chosen, only the date range applies, plus the user's
                        // OPD-type rights when the setting is "N".
                        if (strVisit == "N")
                            dtOutPatientList = pfBLL.GetOutPatientList(FDate, " AND  visitdetl.vsd_date between to_date('" + FDate.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + " 00:00:00','dd/MM/yyyy hh24:mi:ss') and  to_date('" + TDate.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + " 23:59:59','dd/MM/yyyy hh24:mi:ss') AND PATIENT.PT_CODE in (SELECT PTC_CODE FROM OPDMASTER WHERE OPDC_CODE IN (SELECT OPDC_CODE FROM PFOPDTYPERIGHTS WHERE EM_CODE IN (SELECT EM_CODE FROM USEREMPLINK WHERE US_CODE = '" + EscapeSqlLiteral(Session["UserCode"]) + @"'    )))");
                        else
                            dtOutPatientList = pfBLL.GetOutPatientList(FDate, " AND  visitdetl.vsd_date between to_date('" + FDate.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + " 00:00:00','dd/MM/yyyy hh24:mi:ss') and  to_date('" + TDate.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + " 23:59:59','dd/MM/yyyy hh24:mi:ss') ");
                    }


                    // The container and table reuse the inpatient ids, so client styles and script
                    // that target them work for either list.
                    strBill.AppendLine("<div id='DivDashBoardIP' class='LGShadow' >");
                    if (Type == "O")
                    {
                        strBill.AppendLine("   <h1> <span class='SelList'>Out Patient</span>  </h1>");
                    }
                    else if (Type == "I")
                    {
                        strBill.AppendLine("   <h1> <span class='SelList'>In Patient</span>  </h1>");
                    }
                    strBill.AppendLine("   \t<div id='DivInPatListPending' style='width: 100%;'>");
                    strBill.AppendLine("    <table width='100%'  border='0' cellspacing='0' cellpadding='4' class='CommonTable' id='tblIpList' >");
                    strBill.AppendLine("    <thead>");
                    strBill.AppendLine("      <tr>");
                    strBill.AppendLine("        <th align='center'></th>  ");
                    strBill.AppendLine("        <th align='left'>Sl#</th>");
                    strBill.AppendLine("        <th>&nbsp;</th>    ");
                    strBill.AppendLine("        <th style='white-space:initial;'>Patient ID</th>");
                    strBill.AppendLine("        <th>&nbsp;</th>    ");
                    strBill.AppendLine("        <th style='white-space:initial;'>Patient Name</th>");
                    strBill.AppendLine("        <th>&nbsp;</th>    ");
                    strBill.AppendLine("        <th style='white-space:initial;'>Age/Gender</th>");
                    strBill.AppendLine("        <th>&nbsp;</th>    ");
                    strBill.AppendLine("        <th style='white-space:initial;'>Doctor</th>");
                    strBill.AppendLine("        <th>&nbsp;</th>    ");
                    strBill.AppendLine("        <th style='white-space:initial;'>Department</th>");
                    strBill.AppendLine("        <th>&nbsp;</th>    ");
                    strBill.AppendLine("        <th>Type</th>");
                    strBill.AppendLine("        <th>&nbsp;</th>    ");
                    // The Token header and its spacer appear only in token appointment mode. The
                    // row cells check the same condition, so header and body stay aligned.
                    if (HosptSettDto.AppointmentMode == Cylaza.Mediware.CAS.Core.HospitalSettingsDto.AppointmentModes.Token)
                    {
                        strBill.AppendLine("        <th>Token</th>");
                        strBill.AppendLine("        <th>&nbsp;</th>    ");
                    }
                    strBill.AppendLine("        <th style='white-space:initial;'>Consulting Date</th>");
                    strBill.AppendLine("        <th>&nbsp;</th>    ");
                    strBill.AppendLine("        <th>Status</th>");
                    strBill.AppendLine("        <th>&nbsp;</th>    ");
                    strBill.AppendLine("        <th style='white-space:initial;'>Enter Feedback</th>");
                    strBill.AppendLine("        <th>&nbsp;</th>");
                    strBill.AppendLine("      </tr>");
                    strBill.AppendLine("     </thead>");
                    strBill.AppendLine("     <tbody>");

                    cnt = 0;
                    // Only visits with status V, A, P, C or O are rendered and numbered. If 5 rows
                    // come back and one has another status, Sl# runs from 1 to 4.
                    foreach (DataRow dr in dtOutPatientList.Select("VSC_STATUS in ('V','A','P','C','O')"))
                    {
                        cnt += 1;
                        strBill.AppendLine("<tr>");
                        strBill.AppendLine("<td style='white-space:initial;'>  <input id='chkTick' class='chk chkList'  type='checkbox' /></td>");
                        strBill.AppendLine("<td style='white-space:initial;'>" + cnt + "</td>");
                        strBill.AppendLine("<td>&nbsp;</td>");
                        strBill.AppendLine("<td style='white-space:initial;' >" + EncodeHtml(dr["PT_NO"]) + "</td>");
                        strBill.AppendLine("<td>&nbsp;</td>");
                        // This cell holds both the photo and the name appended below. It is opened
                        // before the photo test, unlike the inpatient lists.
                        strBill.AppendLine("<td style='font-weight:bold;vertical-align:middle;max-width: 150px;text-overflow:ellipsis;'  valign='middle'>");
                        // This list reads PATIENTPHOTO in upper case. DataTable column lookup
                        // ignores case when names differ only by case, so it matches the same
                        // column as PatientPhoto.
                        if (Information.IsDBNull(dr["PATIENTPHOTO"]))
                            strBill.AppendLine("<img src='../img/nophoto.png' style='width:20px;' class='PInfoTd' id='imgPatient'/>");
                        else
                            strBill.AppendLine("<img class='PInfoTd' src='" + HosptSettDto.WebImagePath + "/PatientPhoto/" + EncodeHtml(dr["PATIENTPHOTO"]) + "' style='width:20px;vertical-align: bottom;' id='imgPatient'/>");

                        // Works like the inpatient badge: a count of "0" shows the name alone, and
                        // any other value adds the number beside it.
                        if (Convert.ToString(dr["count"]) == "0")
                        {
                            strBill.AppendLine(EncodeHtml(dr["PatientName"]) + "</td>");
                        }
                        else
                            strBill.AppendLine(EncodeHtml(dr["PatientName"]) + @"&nbsp;<span class='UserName' style='border-radius:10px 10px 10px 10px;vertical-align: super;padding-right: 10px;margin-left:10px'>" + EncodeHtml(dr["count"]) + "</span></td>");


                        // The month and day parts are read from MONTHAGE and DAYAGE here, not the
                        // PTN_ names used by the inpatient lists. A missing column makes the
                        // DataRow indexer throw ArgumentException, which the catch block logs.
                        string yrDet = "";
                        if (!Information.IsDBNull(dr["PTN_YEARAGE"]) && Convert.ToDouble(dr["PTN_YEARAGE"]) > 0)
                            yrDet = "<span style='color:orangered;'>" + dr["PTN_YEARAGE"] + "</span>" + "Y ";

                        if (!Information.IsDBNull(dr["MONTHAGE"]) && Convert.ToDouble(dr["MONTHAGE"]) > 0)
                            yrDet = yrDet + "<span style='color:orangered;'>" + dr["MONTHAGE"] + "</span>" + "M ";

                        if (!Information.IsDBNull(dr["DAYAGE"]) && Convert.ToDouble(dr["DAYAGE"]) > 0)
                            yrDet = yrDet + "<span style='color:orangered;'>" + dr["DAYAGE"] + "</span>" + "D";
                        strBill.AppendLine("<td>&nbsp;</td>");    
                        strBill.AppendLine("<td style='white-space:initial;' >" + yrDet + " / " + GetGender(dr["PTC_SEX"].ToString()) + "</td>");
                        strBill.AppendLine("<td>&nbsp;</td>");
                        strBill.AppendLine(!Information.IsDBNull(dr["DoctorName"]) ? "<td style='white-space:initial;' >Dr. " + EncodeHtml(dr["DoctorName"]) + "</td>" : "<td ></td>");
                        strBill.AppendLine("<td>&nbsp;</td>");
                        strBill.AppendLine(!Information.IsDBNull(dr["Department"]) ? "<td style='white-space:initial;'>" + EncodeHtml(dr["Department"]) + "</td>" : "<td></td>");
                        strBill.AppendLine("<td>&nbsp;</td>");

                        // A VSC_FIRST of "R" shows Old and any other non-null value shows New;
                        // DBNull leaves the cell empty.
                        strBill.AppendLine(!Information.IsDBNull(dr["VSC_FIRST"]) ? "<td style='white-space:initial;'>" + (Convert.ToString(dr["VSC_FIRST"]) == "R" ? "Old" : "New") + "</td>" : "<td></td>");
                        strBill.AppendLine("<td>&nbsp;</td>");
                        if (HosptSettDto.AppointmentMode == Cylaza.Mediware.CAS.Core.HospitalSettingsDto.AppointmentModes.Token)
                        {
                            strBill.AppendLine("<td style='white-space:initial;'>" + EncodeHtml(dr["vsn_token"]) + "</td>");
                            strBill.AppendLine("<td>&nbsp;</td>");
                        }
                        // The Cons id marks the consulting date cell for client script.
                        strBill.AppendLine(!Information.IsDBNull(dr["VSD_DATE"]) ? "<td id='Cons' style='white-space:initial;'>" + EncodeHtml(dr["VSD_DATE"]) + "</td>" : "<td></td>");
                        strBill.AppendLine("<td>&nbsp;</td>");
                        // Maps each allowed status to a legend class and label: V and P both show
                        // Arrived, A shows Pre-Consult, C shows Consulted, and O shows Completed.
                        switch (Convert.ToString(dr["VSC_STATUS"]))
                        {
                            case "V":
                            case "P":
                                strBill.AppendLine("<td style='white-space:initial;'><div class='Arrived RowLegend'>Arrived</div></td>");
                                break;
                            case "A":
                                strBill.AppendLine("<td style='white-space:initial;'><div class='Pre-Consult RowLegend'>Pre-Consult</div></td>");
                                break;
                            case "C":
                                strBill.AppendLine("<td style='white-space:initial;'><div class='Consulted RowLegend'>Consulted</div></td>");
                                break;
                            case "O":
                                strBill.AppendLine("<td style='white-space:initial;'><div class='Completed RowLegend'>Completed</div></td>");
                                break;
                            default:
                                strBill.AppendLine("<td style='white-space:initial;'></td>");
                                break;
                        }
                        strBill.AppendLine("<td>&nbsp;</td>");
                        // Splits the visit date text on '-' and joins the pieces with commas,
                        // trimming every piece after the first, so "a-b -c" becomes "a,b,c". Split
                        // returns at least one element, so the loop runs at least once.
                        string strReqd = "";
                        var GetSplit = Convert.ToString(dr["VSD_DATE"]).Split('-');
                        if (GetSplit.Length > 0)
                        {
                            for (int j = 0; j <= GetSplit.Length - 1; j++)
                            {
                                if (strReqd == "")
                                    strReqd = GetSplit[j];
                                else
                                    strReqd = strReqd + "," + GetSplit[j].Trim();
                            }
                        }

                        // For a patient number P1 and date pieces a, b, c this gives
                        // "P1,00,a,b,c".
                        strFilter = dr["PT_NO"] + ",00," + strReqd;

                        strBill.AppendLine("<td style='text-align:left'><input type='button' style='font-weight: normal;left: 0px; '  class='Attach NewButton'   id='Attach' value='Feedback Entry' /></td>");
                        // strFilter is reset here, so the data-* attributes written below start
                        // from empty.
                        strFilter = "";
                        // The outpatient attributes leave data-ipno empty, put the visit date in
                        // data-adDate, and fill data-vscSlNo and data-doCode from the visit row.
                        strFilter = strFilter + "data-ipno='' ";
                        strFilter = strFilter + "data-ptno='" + EncodeHtml(dr["PT_NO"]) + "' ";
                        strFilter = strFilter + "data-adDate='" + EncodeHtml(dr["VSD_DATE"]) + "' ";
                        strFilter = strFilter + "data-vscSlNo='" + EncodeHtml(dr["vsc_slno"]) + "' ";
                        strFilter = strFilter + "data-doCode='" + EncodeHtml(dr["do_Code"]) + "' ";
                        strBill.AppendLine("<td style='white-space:initial;' ><img src='../Img/Clear.png' style='display:none' class='PLink' " + strFilter + " title='Cancel Patient Feedback'></td>");

                        strBill.AppendLine("</tr>");



                    }
                    // The empty-list row spans 22 columns, matching the wider outpatient header.
                    if (cnt == 0)
                    {
                        strBill.AppendLine("<tr>");
                        strBill.AppendLine("<td colspan='22' style='text-align:center;white-space:initial; '>No Patient Waiting for Visit !</td>");
                        strBill.AppendLine("</tr>");
                    }
                    strBill.AppendLine("        </tbody></table>");
                    strBill.AppendLine("    </div>");
                    strBill.AppendLine(" </div>");



                    break;

                // Discharged list: the dates are parsed with the same fallback rule, and both
                // bounds are used below.
                case "DP":
                    if (string.IsNullOrEmpty(Request["FDate"]))
                        FDate = DateTime.Today;
                    else if (!GeneFun.ConvertToDate(Request["FDate"], ref FDate, "dd/MM/yyyy"))
                        FDate = DateTime.Today;

                    if (string.IsNullOrEmpty(Request["TDate"]))
                        TDate = DateTime.Today;
                    else if (!GeneFun.ConvertToDate(Request["TDate"], ref TDate, "dd/MM/yyyy"))
                        TDate = DateTime.Today;

                    // Keeps admissions discharged between FDate 00:00:00 and TDate 23:59:59 whose
                    // bed the session user has rights to through PFROOMRIGHTS.
                    dtDisPatList = pfBLL.GetInPatientListFrontDesk(FDate, " AND  IPADMISS.IPD_DISC between to_date('" + FDate.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + " 00:00:00','dd/MM/yyyy hh24:mi:ss') and  to_date('" + TDate.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "  23:59:59','dd/MM/yyyy hh24:mi:ss') AND  BED.BD_CODE in(SELECT BD_CODE FROM PFROOMRIGHTS WHERE EM_CODE in (SELECT EM_CODE FROM USEREMPLINK WHERE US_CODE = '" + EscapeSqlLiteral(Session["UserCode"]) + "' ) )");

                    strBill.AppendLine("<div id='DivDashBoardIP' class='LGShadow' >");
                    strBill.AppendLine("   <h1> <span class='SelList'>Discharged</span> Patients </h1>");
                    strBill.AppendLine("   \t<div id='DivInPatListPending' style='width: 100%;'>");
                    strBill.AppendLine("    <table width='100%'  border='0' cellspacing='0' cellpadding='4' class='CommonTable' id='tblIpList' >");
                    strBill.AppendLine("    <thead>");
                    strBill.AppendLine("      <tr>");
                    // This header has fewer spacer columns than the inpatient one, and the row
                    // cells below follow this layout, not the inpatient one.
                    strBill.AppendLine("        <th>&nbsp;</th>");
                    strBill.AppendLine("        <th align='center'>Sl#</th>");
                    strBill.AppendLine("        <th>&nbsp;</th>");
                    strBill.AppendLine("        <th>Patient ID</th>");
                    strBill.AppendLine("        <th>&nbsp;</th>");
                    strBill.AppendLine("        <th>&nbsp;</th>");
                    strBill.AppendLine("        <th style='white-space:initial;'>Patient Name</th>");
                    strBill.AppendLine("        <th style='white-space:initial;'>Age/Gender</th>");
                    strBill.AppendLine("        <th>Doctor</th>");
                    strBill.AppendLine("        <th>IP #</th>");
                    strBill.AppendLine("        <th>&nbsp;</th>");
                    strBill.AppendLine("        <th>Bed #</th>");
                    strBill.AppendLine("        <th>Room Type</th>");
                    strBill.AppendLine("        <th style='white-space:initial;'>Admitted Date</th>");
                    strBill.AppendLine("        <th style='white-space:initial;'>Discharge Date</th>");
                    strBill.AppendLine("        <th style='white-space:initial;'>Enter Feedback</th>");
                    strBill.AppendLine("        <th>&nbsp;</th>");
                    strBill.AppendLine("      </tr>");
                    strBill.AppendLine("     </thead>");

                    strBill.AppendLine("     <tbody >");

                    cnt = 0;
                    // Every returned discharge row is rendered and numbered, with no status
                    // filter.
                    foreach (DataRow dr in dtDisPatList.Select())
                    {
                        cnt += 1;
                        strBill.AppendLine("<tr>");
                        strBill.AppendLine("<td style='white-space:initial;'>  <input id='chkTick' class='chk chkList'  !important;' type='checkbox' /></td>");
                        strBill.AppendLine("<td>" + cnt + "</td>");
                        strBill.AppendLine("<td></td>");
                        strBill.AppendLine("<td id='pt_No'>" + EncodeHtml(dr["pt_no"]) + "</td>");
                        strBill.AppendLine("<td></td>");
                        strBill.AppendLine("<td></td>");
                        // As in the other lists, the photo cell stays open so the name and any
                        // badge land inside it.
                        if (Information.IsDBNull(dr["PatientPhoto"]))
                            strBill.AppendLine("<td style='white-space:initial;'><img src='../img/nophoto.png' class='PInfoTd' style='width:20px;' id='imgPatient'/>");
                        else
                            strBill.AppendLine("<td style='white-space:initial;'><img src='" + HosptSettDto.WebImagePath + "/PatientPhoto/" + EncodeHtml(dr["PatientPhoto"]) + "' class='PInfoTd' style='width:20px;vertical-align: bottom;' id='imgPatient'/>");


                        if (Convert.ToString(dr["count"]) == "0")
                        {
                            strBill.AppendLine(EncodeHtml(dr["PatientName"]) + "</td>");
                        }
                        else
                            strBill.AppendLine(EncodeHtml(dr["PatientName"]) + @"&nbsp;<span class='UserName' style='border-radius:10px 10px 10px 10px;white-space:initial;vertical-align: super;padding-right: 10px;margin-left:10px'>" + EncodeHtml(dr["count"]) + "</span></td>");


                        string yrDet = "";
                        if (!Information.IsDBNull(dr["PTN_YEARAGE"]) && Convert.ToDouble(dr["PTN_YEARAGE"]) > 0)
                            yrDet = "<span style='color:orangered;'>" + dr["PTN_YEARAGE"] + "</span>" + "Y ";

                        if (!Information.IsDBNull(dr["PTN_MONTHAGE"]) && Convert.ToDouble(dr["PTN_MONTHAGE"]) > 0)
                            yrDet = yrDet + "<span style='color:orangered;'>" + dr["PTN_MONTHAGE"] + "</span>" + "M ";

                        if (!Information.IsDBNull(dr["PTN_DAYAGE"]) && Convert.ToDouble(dr["PTN_DAYAGE"]) > 0)
                            yrDet = yrDet + "<span style='color:orangered;'>" + dr["PTN_DAYAGE"] + "</span>" + "D";
                        // Here the Age/Gender cell follows the name directly, with no spacer cell
                        // between them, matching this header.
                        strBill.AppendLine("<td style='white-space:initial;'>" + yrDet + " / " + GetGender(dr["PTC_SEX"].ToString()) + "</td>");

                        strBill.AppendLine(!Information.IsDBNull(dr["DoctorName"]) ? "<td style='white-space:initial;'>Dr. " + EncodeHtml(dr["DoctorName"]) + "</td>" : "<td ></td>");
                        strBill.AppendLine("<td id='ip_No' style='white-space:initial;'>" + EncodeHtml(dr["IP_NO"]) + "</td>");
                        strBill.AppendLine("<td style='white-space:initial;'></td>");
                        strBill.AppendLine("<td style='white-space:initial;'>" + EncodeHtml(dr["BedNo"]) + "</td>");
                        strBill.AppendLine("<td style='white-space:initial;'>" + EncodeHtml(dr["RoomType"]) + "</td>");
                        strBill.AppendLine("<td id='admit_Date' style='white-space:initial;'>" + EncodeHtml(dr["AdmitDate"]) + "</td>");
                        // The discharge date cell carries a title so a hover shows what the date
                        // means.
                        strBill.AppendLine("<td title='Discharged Date' style='white-space:initial;'>" + EncodeHtml(dr["DiscDate"]) + "</td>");

                        // Unlike the admitted list, data-doCode is left empty here and
                        // data-DiscDate adds the discharge date, which lets client script tell
                        // these rows apart.
                        strFilter = "";
                        strFilter = strFilter + "data-ptno='" + EncodeHtml(dr["pt_no"]) + "' ";
                        strFilter = strFilter + "data-ipno='" + EncodeHtml(dr["IP_NO"]) + "' ";
                        strFilter = strFilter + "data-adDate='" + EncodeHtml(dr["AdmitDate"]) + "' ";
                        strFilter = strFilter + "data-vscSlNo='' ";
                        strFilter = strFilter + "data-doCode='' ";
                        strFilter = strFilter + "data-DiscDate='" + EncodeHtml(dr["DiscDate"]) + "' ";
                        strBill.AppendLine("<td style='white-space:initial;' ><input type='button' style='font-weight: normal;left: 0px; '  class='Attach NewButton'   id='Attach' value='Feedback Entry' /></td>");
                        strBill.AppendLine("<td style='white-space:initial;' ><img src='../Img/Clear.png' style='display:none' class='PLink' " + strFilter + " title='Cancel Patient Feedback'></td>");

                        strFilter = "";

                        strBill.AppendLine("</tr>");
                    }
                    // The empty-list message spans 19 columns.
                    if (cnt == 0)
                    {
                        strBill.AppendLine("<tr>");
                        strBill.AppendLine("<td colspan='19' style='text-align:center;white-space:initial;''>No Discharged Patients in this Period !</td>");
                        strBill.AppendLine("</tr>");
                    }
                    strBill.AppendLine("        </tbody></table>");
                    strBill.AppendLine("    </div>");
                    strBill.AppendLine(" </div>");
                    break;
                case "D":

                    // Discharge-requested list: keeps admissions flagged with IPC_DICREQSTATUS 'Y'
                    // whose IP_NO has a DISREQUESTDETL row with a request date during FDate. Both
                    // bounds use FDate, so only that one day counts.
                    dtDisPatList = pfBLL.GetInPatientListFrontDesk(FDate, "AND  IPADMISS.IPC_DICREQSTATUS ='Y' " +
                                     "AND IPADMISS.IP_NO in (SELECT IP_NO FROM DISREQUESTDETL WHERE DISREQUESTDETL." +
                                     "REQ_DATE between TO_DATE ('" + FDate.ToString("dd/MM/yyyy",
                                     System.Globalization.CultureInfo.InvariantCulture) + " 00:00:00',  " +
                                     "'dd/MM/yyyy hh24:mi:ss') and  TO_DATE ('" + FDate.ToString("dd/MM/yyyy",
                                     System.Globalization.CultureInfo.InvariantCulture) + " 23:59:59',  " +
                                     "'dd/MM/yyyy hh24:mi:ss')) ");

                    // This list uses its own container and table ids and fixed heights, so client
                    // code for the other lists does not target it.
                    strBill.AppendLine("<div id='DivDashBoardOP' class='LGShadow' style='height: 408px;width:100%;'>");
                    strBill.AppendLine("   <h1>Discharge Requested In Patients List</h1>");
                    strBill.AppendLine("   \t<div id='DivOutPatListPending' style='height:362px'>");
                    strBill.AppendLine("    <table width='100%'  border='0' cellspacing='0' cellpadding='4' class='CommonTable' id='tblPatientList' >");
                    strBill.AppendLine("    <thead>");
                    strBill.AppendLine("      <tr>");
                    strBill.AppendLine("        <th>$</th>");
                    strBill.AppendLine("        <th>&nbsp;</th>");
                    strBill.AppendLine("        <th align='center'>Sl#</th>");
                    strBill.AppendLine("        <th>&nbsp;</th>");
                    strBill.AppendLine("        <th>Patient ID</th>");
                    strBill.AppendLine("        <th>&nbsp;</th>");
                    strBill.AppendLine("        <th>&nbsp;</th>");
                    strBill.AppendLine("        <th style='white-space:initial;'>Patient Name</th>");
                    strBill.AppendLine("        <th style='white-space:initial;'>Age/Gender</th>");
                    strBill.AppendLine("        <th style='white-space:initial;'>IP No</th>");
                    strBill.AppendLine("        <th>&nbsp;</th>");
                    strBill.AppendLine("        <th style='white-space:initial;'>Bed No</th>");
                    strBill.AppendLine("        <th style='white-space:initial;'>Room Type</th>");
                    strBill.AppendLine("        <th style='white-space:initial;'>Admitted Date</th>");
                    strBill.AppendLine("        <th width='5%'>&nbsp;</th>");
                    strBill.AppendLine("      </tr>");
                    strBill.AppendLine("     </thead>");


                    strBill.AppendLine("     <tbody >");
                    cnt = 0;
                    foreach (DataRow dr in dtDisPatList.Select())
                    {
                        cnt += 1;
                        strBill.AppendLine("<tr>");
                        // The checkbox has only the chk class, so client code that selects
                        // .chkList does not pick up these rows.
                        strBill.AppendLine("<td style='white-space:initial;'>  <input id='chkTick' class='chk' type='checkbox' /></td>");
                        strBill.AppendLine("<td></td>");
                        strBill.AppendLine("<td>" + cnt + "</td>");
                        strBill.AppendLine("<td></td>");
                        strBill.AppendLine("<td>" + EncodeHtml(dr["pt_no"]) + "</td>");
                        strBill.AppendLine("<td></td>");
                        strBill.AppendLine("<td style='font-weight:bold;vertical-align:middle;white-space:initial;' class='PInfoTd' valign='middle' width:10%>");
                        if (Information.IsDBNull(dr["PatientPhoto"]))
                            strBill.AppendLine("<td style='white-space:initial;'><img src='../img/nophoto.png' style='width:20px;' id='imgPatient'/>");
                        else
                            strBill.AppendLine("<td style='white-space:initial;'><img src='" + HosptSettDto.WebImagePath + "/PatientPhoto/" + EncodeHtml(dr["PatientPhoto"]) + "' style='width:20px;vertical-align: bottom;' id='imgPatient'/>");

                        // This list shows the patient name without the count badge.
                        strBill.AppendLine(EncodeHtml(dr["PatientName"]) + "</td>");
                        string yrDet = "";
                        if (!Information.IsDBNull(dr["PTN_YEARAGE"]) && Convert.ToDouble(dr["PTN_YEARAGE"]) > 0)
                            yrDet = "<span style='color:orangered;'>" + dr["PTN_YEARAGE"] + "</span>" + "Y ";

                        if (!Information.IsDBNull(dr["PTN_MONTHAGE"]) && Convert.ToDouble(dr["PTN_MONTHAGE"]) > 0)
                            yrDet = yrDet + "<span style='color:orangered;'>" + dr["PTN_MONTHAGE"] + "</span>" + "M ";

                        if (!Information.IsDBNull(dr["PTN_DAYAGE"]) && Convert.ToDouble(dr["PTN_DAYAGE"]) > 0)
                            yrDet = yrDet + "<span style='color:orangered;'>" + dr["PTN_DAYAGE"] + "</span>" + "D";
                        strBill.AppendLine("<td style='white-space:initial;'>" + yrDet + " / " + GetGender(dr["PTC_SEX"].ToString()) + "</td>");
                        strBill.AppendLine("<td style='white-space:initial;'>" + EncodeHtml(dr["IP_NO"]) + "</td>");
                        strBill.AppendLine("<td style='white-space:initial;'></td>");
                        strBill.AppendLine("<td style='white-space:initial;'>" + EncodeHtml(dr["BedNo"]) + "</td>");
                        strBill.AppendLine("<td style='white-space:initial;'>" + EncodeHtml(dr["RoomType"]) + "</td>");
                        strBill.AppendLine("<td style='white-space:initial;'>" + EncodeHtml(dr["AdmitDate"]) + "</td>");
                        strFilter = "";
                        // The last cell stays empty under the 5% width header; this list renders
                        // no feedback button or cancel image.
                        strBill.AppendLine("<td></td>");

                        strFilter = strFilter + "data-ptno='" + dr["PT_NO"] + "' ";
                        strFilter = "";
                        strBill.AppendLine("</tr>");
                    }
                    // This case writes no empty-list row, so when no rows match, the table body is
                    // left empty.
                    strBill.AppendLine("        </tbody></table>");
                    strBill.AppendLine("    </div>");
                    strBill.AppendLine(" </div>");
                    break;

            }

            #region Dashboard Summary
            // TotalPatient adds up the numbers shown in the five boxes below, so it equals their
            // sum rather than a row count of either table.
            int TotalPatient = 0;
            DataTable dtFeedBack = new DataTable();
            DataTable dtPendingFeedBack = new DataTable();
            // Both lists use the session user, the parsed dates and Type. The first passes an
            // empty status, and the second passes "PAll"; the Pending box reads only the second
            // list, while the other boxes also draw on the first.
            dtFeedBack = pfBLL.GetFeedBackList(Session["UserCode"].ToString(), FDate, TDate, Type, "", "", "", "");
            dtPendingFeedBack = pfBLL.GetFeedBackList(Session["UserCode"].ToString(), FDate, TDate, Type, "PAll", "", "", "");

            // The summary panel is written after the patient table in the same response, so both
            // arrive as one fragment.
            strBill.AppendLine("         <div id='DivRightSummary' class='LGShadow' style='top; 101px;' >                  ");
            strBill.AppendLine("       <div id='DivSummaryCap' style=''>  ");
            strBill.AppendLine("             <img id='imgSummExpand' src='../img/Hide.png' alt='' style='top: 225px; position: absolute; left: -3px;'>  ");
            strBill.AppendLine("         </div>  ");
            strBill.AppendLine(" \t<h1 style='margin-top: 0px;'>Summary Informations</h1>             ");
            strBill.AppendLine("      <!-- Summary Values and Notes -->                               ");

            int CountVal = 0;


            strBill.AppendLine("     <div class='SummaryMain'>                                        ");
            // Pending counts rows of the second list that are neither cancelled nor closed.
            CountVal = dtPendingFeedBack.Select("[fb_CancStatus]='N' AND [fb_ClosedStatus]='N'").Count();
            TotalPatient = TotalPatient + CountVal;
            strBill.AppendLine("     \t<div class='SummaryCount'>" + CountVal + "</div>");
            strBill.AppendLine("         <div class='SummaryNote'>Pending Feedbacks</div>          ");
            strBill.AppendLine("     </div>");

            // The Verified count (action status Y, not cancelled, not closed) is added to the
            // total here, and the same Select runs again below for display, so the box and the
            // total use one filter.
            TotalPatient = TotalPatient + (dtFeedBack.Select("[fb_ActionStatus]='Y' AND [fb_CancStatus]='N' AND [fb_ClosedStatus]='N'").Count());

            strBill.AppendLine("     <div class='SummaryMain'>                                        ");

            strBill.AppendLine("     \t<div class='SummaryCount'>" + (dtFeedBack.Select("[fb_ActionStatus]='Y' AND [fb_CancStatus]='N' AND [fb_ClosedStatus]='N'").Count()) + "</div>");
            strBill.AppendLine("         <div class='SummaryNote'>Verified Feedbacks</div>        ");
            strBill.AppendLine("     </div>");

            // Unverified counts rows of the first list with action status N and pending status N
            // that are neither cancelled nor closed.
            CountVal = dtFeedBack.Select("[fb_ActionStatus]='N' AND [fb_PendStatus]='N' AND [fb_CancStatus]='N' AND [fb_ClosedStatus]='N'").Count();
            TotalPatient = TotalPatient + CountVal;

            strBill.AppendLine("      <div class='SummaryMain'>                                       ");
            strBill.AppendLine("     \t<div class='SummaryCount'>" + CountVal + "</div> ");
            strBill.AppendLine("         <div class='SummaryNote'>Unverified Feedbacks</div>        ");
            strBill.AppendLine("     </div>  ");

            // Cancelled adds cancelled, not-closed rows with pending status N from the first list
            // to cancelled, not-closed rows from the second list.
            CountVal = dtFeedBack.Select("[fb_CancStatus]='Y' AND [fb_PendStatus]='N' AND [fb_ClosedStatus]='N'").Count() +
                   dtPendingFeedBack.Select("[fb_CancStatus]='Y' AND [fb_ClosedStatus]='N'").Count();

            TotalPatient = TotalPatient + CountVal;

            strBill.AppendLine("     <div class='SummaryMain'>                                        ");
            strBill.AppendLine("     \t<div class='SummaryCount'>" + CountVal + "</div>");
            strBill.AppendLine("         <div class='SummaryNote'>Cancelled Feedbacks</div>           ");
            strBill.AppendLine("     </div> ");

            // Closed adds closed rows with pending status N from the first list to every closed
            // row from the second list.
            CountVal = dtFeedBack.Select("[fb_ClosedStatus]='Y' AND [fb_PendStatus]='N'").Count() +
                                dtPendingFeedBack.Select("[fb_ClosedStatus]='Y'").Count();

            TotalPatient = TotalPatient + CountVal;

            strBill.AppendLine("     <div class='SummaryMain'>                                        ");
            strBill.AppendLine("     \t<div class='SummaryCount'>" + CountVal + "</div>");
            strBill.AppendLine("         <div class='SummaryNote'>Closed Feedbacks</div>           ");
            strBill.AppendLine("     </div> ");
            // With counts of Pending 2, Verified 3, Unverified 1, Cancelled 1 and Closed 4, the
            // Total box shows 11.
            CountVal = TotalPatient;


            strBill.AppendLine("     <div class='SummaryMain'>                                        ");
            strBill.AppendLine("     \t<div class='SummaryCount'>" + CountVal + "</div>");
            strBill.AppendLine("         <div class='SummaryNote'><b class='DocName'>Total Feedbacks</b></div>  ");
            strBill.AppendLine("     </div>");
            strBill.AppendLine(" </div> ");

            // Queues the client call ShowSummary() as a startup script without script tags.
            RunScript("ShowSummary();", false);
            #endregion Dashboard Summary

            // The fragment is written only after every step above succeeds, so an exception
            // anywhere in the method leaves the response without it.
            Response.Write(strBill.ToString());
        }
        catch (Exception ex)
        {
            // The catch block uses a new GenFunction to log the method name, the message, the raw
            // request URL and the exception itself. It does not rethrow, so the caller gets no
            // error text from this method.
            GeneFun = new GenFunction();
            GeneFun.AddToLogFile("Method : " + System.Reflection.MethodBase.GetCurrentMethod().Name
          + " , Exception: " + ex.Message + " Exception Path : " + HttpContext.Current.Request.RawUrl, ex);
        }
    }
   
}
