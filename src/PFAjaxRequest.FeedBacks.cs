/*
 * Builds the patient feedback dashboard as HTML for the session user and a date range, and writes
 * it to the response in one piece. FB_GetFeedBacks turns the date strings into a range and queries
 * PatientFeedBackBLL several times with different status and filter arguments. From those lists it
 * fills one StringBuilder with a pending table, a verification table and a summary panel. Each
 * table can take a second pass over an extra list when its "include Non-Discharged" checkbox value
 * is "Y" for in-patients. The summary re-queries with status arguments that do not use Status, and
 * adds the regular and extra counts. The user code comes from Session["UserCode"], and any
 * exception is logged rather than written.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using Microsoft.VisualBasic;
using Cylaza.Mediware.CAS.Core;
using Cylaza.Mediware.CAS.Domain;

public partial class PFAjaxRequest : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Type chooses the layout: "I" adds the IP number, admitted and discharge dates and the
    /// checkbox headings, and "O" adds the consult date and mobile number. Status goes to the table
    /// queries, and the pending query gets a "P" prefix, so the default "All" is sent as "PAll".
    /// chkPending and chkCompleted take effect only when they equal "Y" and Type is "I".
    /// </summary>
    private void FB_GetFeedBacks(string FromDate, string ToDate = "", string Type = "I", string Status = "All", string chkPending = "", string chkCompleted = "")
    {
        // HTML reaches the response only at the end. So a failure anywhere, such as a missing
        // Session["UserCode"] making ToString throw, leaves this method's output empty and only
        // adds a log entry.
        try
        {
            // The pending tables hold the regular and the extra list for the first table. The
            // summary below reloads both with other arguments.
            DataTable PendingFeedBack = new DataTable();
            DataTable PendingFeedBackALL = new DataTable();
            // The completed lists are filled only after the pending table is written.
            // CompletedFeedBack is later reused for a different query in the summary.
            DataTable CompletedFeedBack = new DataTable();
            DataTable CompletedFeedBackALL = new DataTable();
            // An empty FromDate, or one that ConvertToDate cannot read as dd/MM/yyyy, falls back
            // to today.
            DateTime DtFrom = default(DateTime);
            if (FromDate == "")
            {
                DtFrom = DateTime.Today;
            }
            else if (!new GenFunction().ConvertToDate(FromDate, ref DtFrom, "dd/MM/yyyy"))
            {
                DtFrom = DateTime.Today;
            }

            // ToDate falls back to the resolved start date. With ToDate empty or unreadable the
            // range covers the single day DtFrom, so empty FromDate and ToDate both give today to
            // today.
            DateTime DtTo = default(DateTime);
            if (ToDate == "")
            {
                DtTo = DtFrom;
            }
            else if (!new GenFunction().ConvertToDate(ToDate, ref DtTo, "dd/MM/yyyy"))
            {
                DtTo = DtFrom;
            }
            // One business object serves every list query below. The queries differ only in their
            // status argument and their last three filter arguments.
            PatientFeedBackBLL PFeedBack = new PatientFeedBackBLL();
            SettingsBLL objSett = new SettingsBLL();
            // GetHospitalSettings replaces this empty settings object. Only its WebImagePath is
            // used, as the prefix of patient photo URLs.
            HospitalSettingsDto hsett = new HospitalSettingsDto();

            // Regular pending list for the user and range, with Status prefixed by "P".
            PendingFeedBack = PFeedBack.GetFeedBackList(Session["UserCode"].ToString(), DtFrom, DtTo, Type, "P" + Status, "", "", "");
            // Extra pending list, read only when chkPending is "Y" for in-patients. It has the
            // same range and status, plus "NoFilter" and the clause " A.DISC_DATE is null", and
            // its rows are what the "include Non-Discharged" checkbox adds.
            PendingFeedBackALL = PFeedBack.GetFeedBackList(Session["UserCode"].ToString(), DtFrom, DtTo, Type, "P" + Status, "", "NoFilter", " A.DISC_DATE is null");
            hsett = objSett.GetHospitalSettings();

            // All markup is appended here and written once at the end, so the output is either the
            // whole dashboard or nothing.
            var _with1 = new StringBuilder();


            // This div wraps both tables and is closed only after the second table, just before
            // the summary panel starts.
            _with1.AppendLine("<div id='DivDashBoardOP' class='LGShadow' >");

            // The heading depends on Type. Only the in-patient heading carries the checkbox.
            if (Type == "O")
            {
                _with1.AppendLine("   <h1>Pending <span class='SelList'>Out Patient</span> Feedbacks ");
                _with1.AppendLine("</h1>");
            }
            else if (Type == "I")
            {
                _with1.AppendLine("   <h1>Pending <span class='SelList'>In Patient</span> Feedbacks ");
                // IIf yields "checked" or an empty string, so the box reflects the chkPending
                // value that produced this list.
                _with1.AppendLine("<span  style='background: #267397;float: inherit;margin-top: 5px;width: 180px;margin-left: 28%;text-transform: capitalize;' class='SubTitle'> <input type='checkbox' " + Interaction.IIf(chkPending == "Y", "checked", "") + " id='chkDiscPending'  style='margin-bottom: 8px;margin-right: 2px;'><label id='spanchkDiscPending'> include Non-Discharged </label></span>");
                _with1.AppendLine("</h1>");
            }


            // The header columns must match the cells each data row writes below. IP # appears
            // only for "I", and the column after the admitted or consult date is Discharge Date
            // for "I" and Mobile No otherwise.
            _with1.AppendLine("   \t<div id='DivOutPatListPending'  >");
            _with1.AppendLine("    <table width='100%' border='0' cellspacing='0' cellpadding='0' class='CommonTable' id='tblOpWaiting'>");
            _with1.AppendLine("    <thead>");
            _with1.AppendLine("      <tr>");
            _with1.AppendLine("        <th align='center'>Sl#</th>");
            _with1.AppendLine("        <th>Patient ID</th>");
            _with1.AppendLine("        <th style='white-space:initial;'>Patient Name</th>");
            _with1.AppendLine("        <th  style='white-space:initial;'>Age/Gender</th>");
            _with1.AppendLine("        <th>Type </th>");
            _with1.AppendLine("        <th>&nbsp;&nbsp;</th>");
            if (Type == "I")
            {
                _with1.AppendLine("        <th  style='white-space:initial;'>IP #</th>");
            }

            _with1.AppendLine("        <th>&nbsp;&nbsp;</th>");
            if (Type == "I")
            {
                _with1.AppendLine("        <th  style='white-space:initial;'>Admitted Date</th>");
            }
            else if (Type == "O")
            {
                _with1.AppendLine("        <th  style='white-space:initial;'>Consult Date</th>");
            }

            _with1.AppendLine("        <th>&nbsp;&nbsp;</th>");
            if (Type == "I")
            {
                _with1.AppendLine("        <th  style='white-space:initial;'>Discharge Date</th>");
            }
            else
            {
                _with1.AppendLine("        <th  style='white-space:initial;'>Mobile No</th>");
            }

            _with1.AppendLine("        <th>&nbsp;&nbsp;</th>");
            _with1.AppendLine("        <th  style='white-space:initial;'>Form Name</th>");
            _with1.AppendLine("        <th>&nbsp;&nbsp;</th>");
            _with1.AppendLine("        <th>&nbsp;&nbsp;</th>");
            _with1.AppendLine("        <th>&nbsp;&nbsp;</th>");
            _with1.AppendLine("        <th>Status</th>");
            _with1.AppendLine("        <th>&nbsp;</th>");
            _with1.AppendLine("        <th  style='white-space:initial;'>Attach</th>");
            _with1.AppendLine("        <th>&nbsp;</th>");
            _with1.AppendLine("      </tr>");
            _with1.AppendLine("     </thead>");
            _with1.AppendLine("     <tbody >");

            // cnt numbers the rows and is not reset between the two passes, so rows from the extra
            // list continue the numbering. It is tested afterwards to decide whether to show the
            // empty-table row.
            int cnt = 0;
            // tlkup and sTitle are scratch strings reused in each row, first for the age text and
            // then for the form name.
            string tlkup = null;
            string sTitle = "";
            string DataAttributes = "";
            // dtFilter points at the list being drawn, and n counts passes: 0 for the regular list
            // and 1 for the extra list.
            DataTable dtFilter = new DataTable();
            int n = 0;
            dtFilter = PendingFeedBack;
            // Runs at most twice: first over PendingFeedBack, then over PendingFeedBackALL only
            // when n is 0, chkPending is "Y" and Type is "I". For example, 3 permitted regular
            // rows and 2 permitted extra rows give rows numbered 1 to 5.
            while (true)
            {
                // Only rows whose rights column is the string "true" are drawn, so rows the user
                // has no rights to never appear in this table.
                foreach (DataRow drs in dtFilter.Select("[rights]='true'"))
                {
                    cnt += 1;
                    _with1.AppendLine("<tr>");
                    _with1.AppendLine("<td>" + cnt + "</td>");
                    _with1.AppendLine("<td style='white-space:initial;'>" + HttpUtility.HtmlEncode(drs["fb_PtNo"]) + "</td>");
                    _with1.AppendLine("<td style='font-weight:bold;vertical-align:middle;white-space:initial;' class='PInfoTd' valign='middle'>");
                    tlkup = "";
                    // A non-null PATIENTPHOTO is loaded from WebImagePath/PatientPhoto/. Otherwise
                    // the stock no-photo image is shown.
                    if (!Information.IsDBNull(drs["PATIENTPHOTO"]))
                    {
                        _with1.AppendLine("<img src='" + hsett.WebImagePath + "/PatientPhoto/" + HttpUtility.HtmlEncode(drs["PATIENTPHOTO"]) + "' style='width:20px;vertical-align: bottom;' id='imgPatient'/>");
                    }
                    else
                    {
                        _with1.AppendLine("<img src='../img/nophoto.png' style='width:20px;' id='imgPatient'/>");
                    }

                    // Every dot is stripped from fb_AliasName before one dot and a space are
                    // appended, so an alias that already ends in a dot is not shown with two.
                    _with1.AppendLine(HttpUtility.HtmlEncode(drs["fb_AliasName"].ToString().Replace(".", "")) + ". " + HttpUtility.HtmlEncode(drs["fb_PtName"]) + "");
                    // A "D" badge marks in-patients whose fb_DiscDate is set. This tells
                    // discharged rows apart once the extra list is mixed in.
                    if (Type == "I" && !Information.IsDBNull(drs["fb_DiscDate"]))
                    {
                        _with1.AppendLine("<span class='UserName span1' >D</span>");
                    }

                    _with1.AppendLine("</td>");

                    // Only non-null, positive age parts are included. For example, YearAge 2,
                    // MonthAge 0 and DayAge 5 give 2Y 5D, with each number in an orange-red span.
                    // If every part is zero or null, the cell shows only the slash and the gender.
                    tlkup = "";
                    // Convert.ToInt32 throws on a value it cannot convert, which ends the whole
                    // method in the catch block.
                    if (!Information.IsDBNull(drs["YearAge"]) && Convert.ToInt32(drs["YearAge"]) > 0)
                    {
                        tlkup = "<span style='color:orangered;'>" + drs["YearAge"] + "</span>" + "Y ";
                    }

                    if (!Information.IsDBNull(drs["MonthAge"]) && Convert.ToInt32(drs["MonthAge"]) > 0)
                    {
                        tlkup = tlkup + "<span style='color:orangered;'>" + drs["MonthAge"] + "</span>" + "M ";
                    }

                    if (!Information.IsDBNull(drs["DayAge"]) && Convert.ToInt32(drs["DayAge"]) > 0)
                    {
                        tlkup = tlkup + "<span style='color:orangered;'>" + drs["DayAge"] + "</span>" + "D";
                    }



                    // The gender text is whatever GetGender returns for the Sex column read as a
                    // string.
                    _with1.AppendLine("<td style='white-space:initial;'>" + tlkup + " / " + new GenFunction().GetGender(drs["Sex"].ToString()) + "</td>");
                    _with1.AppendLine("<td>" + HttpUtility.HtmlEncode(drs["fb_Type"]) + "</td>");
                    _with1.AppendLine("<td style='width:5px'></td>");
                    if (Type == "I")
                    {
                        _with1.AppendLine("<td>" + HttpUtility.HtmlEncode(drs["fb_IpNo"]) + "</td>");
                    }

                    _with1.AppendLine("<td style='width:5px;white-space:initial;'></td>");
                    // consultOrDischDate fills the Admitted Date or Consult Date column, whichever
                    // heading Type produced.
                    _with1.AppendLine("<td style='white-space:initial;'>" + HttpUtility.HtmlEncode(drs["consultOrDischDate"]) + "</td>");
                    _with1.AppendLine("<td>&nbsp;&nbsp;</td>");
                    if (Type == "I")
                    {
                        // In-patients show fb_DiscDate here. It is empty for rows from the extra
                        // list that have not been discharged.
                        _with1.AppendLine("<td  style='white-space:initial;'>" + HttpUtility.HtmlEncode(drs["fb_DiscDate"]) + "</td>");
                    }
                    else
                    {
                        _with1.AppendLine("<td  style='white-space:initial;'>" + HttpUtility.HtmlEncode(drs["fb_PtMob"]) + "</td>");
                    }

                    _with1.AppendLine("<td>&nbsp;&nbsp;</td>");
                    // The form name is converted to proper case. Above 20 characters it is cut to
                    // its first 19 plus "...", and the full name goes in the cell's title. For
                    // example, a 25-character name shows 22 characters, and one of exactly 20 is
                    // shown whole.
                    tlkup = "";
                    if (Strings.Len(Strings.StrConv(drs["FBC_FORMNAME"].ToString(), VbStrConv.ProperCase, 0)) > 20)
                    {
                        sTitle = Strings.StrConv(drs["FBC_FORMNAME"].ToString(), VbStrConv.ProperCase, 0);
                        tlkup = Strings.Left(Strings.StrConv(drs["FBC_FORMNAME"].ToString(), VbStrConv.ProperCase, 0), 19) + "...";
                    }
                    else
                    {
                        sTitle = Strings.StrConv(drs["FBC_FORMNAME"].ToString(), VbStrConv.ProperCase, 0);
                        tlkup = Strings.StrConv(drs["FBC_FORMNAME"].ToString(), VbStrConv.ProperCase, 0);
                    }

                    _with1.AppendLine("<td title='" + HttpUtility.HtmlEncode(sTitle) + "'>" + HttpUtility.HtmlEncode(tlkup) + "</td>");
                    _with1.AppendLine("<td style='width:5px; white-space:initial;'></td>");
                    _with1.AppendLine("<td style='width:5px; white-space:initial;'></td>");
                    _with1.AppendLine("<td style='width:5px; white-space:initial;'></td>");

                    // Closed is tested before cancelled, so a row flagged as both shows Closed.
                    // Any other row in this table shows Pending.
                    if (drs["fb_ClosedStatus"].ToString() == "Y")
                    {
                        _with1.AppendLine("<td style='white-space:initial;'><div class='Pre-Consult RowLegend'>Closed</div></td>");
                    }
                    else if (drs["fb_CancStatus"].ToString() == "Y")
                    {
                        _with1.AppendLine("<td style='white-space:initial;'><div class='Consulted RowLegend'>Cancelled</div></td>");
                    }
                    else
                    {
                        _with1.AppendLine("<td style='white-space:initial;'><div class='Completed RowLegend'>Pending</div></td>");
                    }

                    // These data- attributes carry fb_IpNo, fb_PtNo, fb_formSlNo, fb_pfbSlNo,
                    // consultOrDischDate and fb_editDate, each HTML-encoded, on the hidden PLink
                    // image in the next cell.
                    DataAttributes = "";
                    DataAttributes = "data-ipno='" + HttpUtility.HtmlEncode(drs["fb_IpNo"]) + "' ";
                    DataAttributes = DataAttributes + "data-ptno='" + HttpUtility.HtmlEncode(drs["fb_PtNo"]) + "' ";
                    DataAttributes = DataAttributes + "data-formno='" + HttpUtility.HtmlEncode(drs["fb_formSlNo"]) + "' ";
                    DataAttributes = DataAttributes + "data-fbslno='" + HttpUtility.HtmlEncode(drs["fb_pfbSlNo"]) + "' ";
                    DataAttributes = DataAttributes + "data-fbDate='" + HttpUtility.HtmlEncode(drs["consultOrDischDate"]) + "' ";
                    DataAttributes = DataAttributes + "data-editDate='" + HttpUtility.HtmlEncode(drs["fb_editDate"]) + "' ";


                    _with1.AppendLine("<td style='white-space:initial;'><img src='../Img/Clear.png' style='display:none' class='PLink' " + DataAttributes + " title='Cancel Patient Feedback'></td>");



                    // The attach button is left out for closed or cancelled rows and for rows
                    // whose rights is "false". The non-short-circuit | reads all three columns on
                    // every row, so each column must exist in the list.
                    if (drs["fb_ClosedStatus"].ToString() == "Y" | drs["fb_CancStatus"].ToString() == "Y" | drs["rights"].ToString() == "false")
                    {
                        _with1.AppendLine("<td></td>");
                    }
                    else
                    {
                        // Both action buttons carry fb_pfbSlNo in a hidden input with id
                        // hdnPfbSlNo.
                        _with1.AppendLine("<td><img src='../Img/Clip.png' id='FBAttach' class='NewButton' title='Attach Patient Feedback'><input type ='hidden' id='hdnPfbSlNo' value=" + drs["fb_pfbSlNo"] + " /></td>");
                    }

                    // Closed rows and rows without rights get an empty cell. Otherwise
                    // fb_CancStatus "N" gives the cancel button and any other value gives the
                    // revert button, so cancelled rows can be reverted but not attached.
                    if (drs["fb_ClosedStatus"].ToString() == "Y" | drs["rights"].ToString() == "false")
                    {
                        _with1.AppendLine("<td></td>");
                    }
                    else
                    {
                        if (drs["fb_CancStatus"].ToString() == "N")
                        {
                            _with1.AppendLine("<td><img src='../Img/Clear.png' id='close'  class='NewButton'  title='Cancel Patient Feedback'><input type ='hidden' id='hdnPfbSlNo' value=" + drs["fb_pfbSlNo"] + " /></td>");
                        }
                        else
                        {
                            _with1.AppendLine("<td><img src='../Img/Approved.png' id='Revert'  class='NewButton'  title='Revert Patient Feedback'><input type ='hidden' id='hdnPfbSlNo' value=" + drs["fb_pfbSlNo"] + " /></td>");
                        }
                    }

                    DataAttributes = "";
                    _with1.AppendLine("</tr>");
                }
                // Leaves after the regular list unless this was the first pass and the in-patient
                // checkbox is ticked. After the second pass n is 1, so the loop always ends there.
                if (!(n == 0 & chkPending == "Y" & Type == "I"))
                {
                    break;
                }
                dtFilter = PendingFeedBackALL;
                n = 1;
            }

            // When neither pass drew a row, one row spanning 20 columns shows the empty message.
            // 20 equals the in-patient header's column count in this table.
            if (cnt == 0)
            {
                _with1.AppendLine("<tr>");
                _with1.AppendLine("<td colspan='20' style='text-align:center'>No Feedbacks !</td>");
                _with1.AppendLine("</tr>");
            }

            _with1.AppendLine("        </tbody></table>");
            _with1.AppendLine("    </div>");
            //Waiting Ends Here

            CompletedFeedBack = PFeedBack.GetFeedBackList(Session["UserCode"].ToString(), DtFrom, DtTo, Type, Status, "", "", "");
            // The lists for the second table use Status as given, without the "P" prefix. The
            // second one again adds "NoFilter" and the DISC_DATE clause, and it is read only when
            // chkCompleted is "Y" for in-patients.
            CompletedFeedBackALL = PFeedBack.GetFeedBackList(Session["UserCode"].ToString(), DtFrom, DtTo, Type, Status, "", "NoFilter", " A.DISC_DATE is null");
            // Same heading rules as the first table, with the checkbox reflecting chkCompleted
            // instead.
            if (Type == "O")
            {
                _with1.AppendLine("   <h1>Pending  <span class='SelList'>Out Patient</span> Feedbacks Verification");
                _with1.AppendLine("</h1>");
            }
            else if (Type == "I")
            {
                _with1.AppendLine("   <h1>Pending <span class='SelList'>In Patient</span> Feedbacks Verification ");
                _with1.AppendLine("<span  style='background: #267397;float: inherit;margin-top: 5px;width: 180px;margin-left: 20%;text-transform: capitalize;' class='SubTitle'> <input type='checkbox' " + Interaction.IIf(chkCompleted == "Y", "checked", "") + " id='chkDiscCmpltd'  style='margin-bottom: 8px;margin-right: 2px;'><label id='spanchkDiscCmpltd'> include Non-Discharged </label></span>");
                _with1.AppendLine("</h1>");
            }


            // This header puts a spacer after most columns and adds FeedBack Date. Each data row
            // below writes matching spacer cells, so the header and the cells must be changed
            // together.
            _with1.AppendLine("   \t<div id='DivOutPatListCompleted'  >");
            _with1.AppendLine("    <table width='100%' border='0' cellspacing='0' cellpadding='0' class='CommonTable' id='tblFBCompleted'>");
            _with1.AppendLine("    <thead>");
            _with1.AppendLine("      <tr>");
            _with1.AppendLine("        <th align='left' style=''>Sl#</th>");
            _with1.AppendLine("        <th style=''>&nbsp</th>");

            _with1.AppendLine("        <th style=''>Patient ID</th>");
            _with1.AppendLine("        <th style=''>&nbsp</th>");
            _with1.AppendLine("        <th style=' width:10%;'>Patient Name</th>");
            _with1.AppendLine("        <th style=''>&nbsp</th>");
            _with1.AppendLine("        <th style=''>Age/Gender</th>");
            _with1.AppendLine("        <th style=''>&nbsp</th>");
            _with1.AppendLine("        <th style=''>Type</th>");
            _with1.AppendLine("        <th style=''>&nbsp</th>");
            if (Type == "I")
            {
                _with1.AppendLine("        <th style=''>IP #</th>");
                _with1.AppendLine("        <th style=''>&nbsp</th>");
            }

            if (Type == "I")
            {
                _with1.AppendLine("        <th style=''>Admitted Date</th>");
            }
            else if (Type == "O")
            {
                _with1.AppendLine("        <th style=''>Consult Date</th>");
            }

            _with1.AppendLine("        <th style=''>&nbsp</th>");
            _with1.AppendLine("        <th style=''>FeedBack Date</th>");
            _with1.AppendLine("        <th style=''>&nbsp</th>");
            if (Type == "I")
            {
                _with1.AppendLine("        <th style=''>Discharge Date</th>");
            }
            else
            {
                _with1.AppendLine("        <th style=''>Mobile No</th>");
            }

            _with1.AppendLine("        <th style=''>&nbsp</th>");
            _with1.AppendLine("        <th style=''>Form Name</th>");
            _with1.AppendLine("        <th style=''>&nbsp</th>");
            _with1.AppendLine("        <th style=''>Status</th>");
            _with1.AppendLine("        <th style=''>&nbsp</th>");
            _with1.AppendLine("        <th style='width: 2%;'></th>");
            _with1.AppendLine("        <th style=''>Attach</th>");
            _with1.AppendLine("        <th style=''>&nbsp</th>");
            _with1.AppendLine("        <th style=''></th>");
            _with1.AppendLine("      </tr>");
            _with1.AppendLine("     </thead>");
            _with1.AppendLine("     <tbody >");

            // cnt restarts for the second table. DataAttributes and tlkup carry over from the
            // first table and are reset before each use.
            cnt = 0;

            dtFilter = CompletedFeedBack;
            n = 0;
            DataAttributes = "";
            // Same two-pass pattern as the first table, gated by chkCompleted. Here every row is
            // visited and the filter is applied in code.
            while (true)
            {
                foreach (DataRow drs in dtFilter.Rows)
                {
                    // Only rows with fb_PendStatus "N" are drawn. There is no rights filter, so
                    // rows without rights appear but get no action buttons.
                    if (drs["fb_PendStatus"].ToString() == "N")
                    {
                        cnt += 1;
                        _with1.AppendLine("<tr>");
                        _with1.AppendLine("<td style=''>" + cnt + "</td>");
                        _with1.AppendLine("        <td style=''>&nbsp</td>");

                        _with1.AppendLine("<td style=''>" + HttpUtility.HtmlEncode(drs["fb_PtNo"]) + "</td>");
                        _with1.AppendLine("        <td style=''>&nbsp</td>");
                        _with1.AppendLine("<td style='font-weight:bold;vertical-align:middle;width:10%; white-space: normal;' class='PInfoTd' valign='middle'>");
                        tlkup = "";
                        if (!Information.IsDBNull(drs["PATIENTPHOTO"]))
                        {
                            _with1.AppendLine("<img src='" + hsett.WebImagePath + "/PatientPhoto/" + HttpUtility.HtmlEncode(drs["PATIENTPHOTO"]) + "' style='width:20px;vertical-align: bottom;' id='imgPatient'/>");
                        }
                        else
                        {
                            _with1.AppendLine("<img src='../img/nophoto.png' style='width:20px;' id='imgPatient'/>");
                        }

                        _with1.AppendLine(HttpUtility.HtmlEncode(drs["fb_AliasName"].ToString().Replace(".", "")) + ". " + HttpUtility.HtmlEncode(drs["fb_PtName"]) + "");
                        if (Type == "I" && !Information.IsDBNull(drs["fb_DiscDate"]))
                        {
                            _with1.AppendLine("<span class='UserName span1' >D</span>");
                        }

                        _with1.AppendLine("</td>");

                        tlkup = "";
                        if (!Information.IsDBNull(drs["YearAge"]) && Convert.ToInt32(drs["YearAge"]) > 0)
                        {
                            tlkup = "<span style='color:orangered;'>" + drs["YearAge"] + "</span>" + "Y ";
                        }

                        if (!Information.IsDBNull(drs["MonthAge"]) && Convert.ToInt32(drs["MonthAge"]) > 0)
                        {
                            tlkup = tlkup + "<span style='color:orangered;'>" + drs["MonthAge"] + "</span>" + "M ";
                        }

                        if (!Information.IsDBNull(drs["DayAge"]) && Convert.ToInt32(drs["DayAge"]) > 0)
                        {
                            tlkup = tlkup + "<span style='color:orangered;'>" + drs["DayAge"] + "</span>" + "D";
                        }


                        _with1.AppendLine("        <td style=''>&nbsp</td>");
                        _with1.AppendLine("<td style=''>" + tlkup + " / " + new GenFunction().GetGender(drs["Sex"].ToString()) + "</td>");
                        _with1.AppendLine("        <td style=''>&nbsp</td>");
                        _with1.AppendLine("<td style=''>" + HttpUtility.HtmlEncode(drs["fb_Type"]) + "</td>");
                        _with1.AppendLine("        <td style=''>&nbsp</td>");
                        if (Type == "I")
                        {
                            _with1.AppendLine("<td style=''>" + HttpUtility.HtmlEncode(drs["fb_IpNo"]) + "</td>");
                            _with1.AppendLine("        <td style=''>&nbsp</td>");
                        }

                        _with1.AppendLine("<td style=''>" + HttpUtility.HtmlEncode(drs["consultOrDischDate"]) + "</td>");
                        _with1.AppendLine("        <td style=''>&nbsp</td>");
                        // feedbackDAte is the column this table has beyond the pending table.
                        _with1.AppendLine("<td style= ''> " + HttpUtility.HtmlEncode(drs["feedbackDAte"]) + "</td>");
                        _with1.AppendLine("        <td style=''>&nbsp</td>");
                        DataAttributes = "";
                        if (Type == "I")
                        {
                            _with1.AppendLine("<td style=''>" + HttpUtility.HtmlEncode(drs["fb_DiscDate"]) + "</td>");
                        }
                        else
                        {
                            _with1.AppendLine("<td style=''>" + HttpUtility.HtmlEncode(drs["fb_PtMob"]) + "</td>");
                        }

                        tlkup = "";
                        if (Strings.Len(Strings.StrConv(drs["FBC_FORMNAME"].ToString(), VbStrConv.ProperCase, 0)) > 20)
                        {
                            sTitle = Strings.StrConv(drs["FBC_FORMNAME"].ToString(), VbStrConv.ProperCase, 0);
                            tlkup = Strings.Left(Strings.StrConv(drs["FBC_FORMNAME"].ToString(), VbStrConv.ProperCase, 0), 19) + "...";
                        }
                        else
                        {
                            sTitle = Strings.StrConv(drs["FBC_FORMNAME"].ToString(), VbStrConv.ProperCase, 0);
                            tlkup = Strings.StrConv(drs["FBC_FORMNAME"].ToString(), VbStrConv.ProperCase, 0);
                        }

                        _with1.AppendLine("        <td style=''>&nbsp</td>");
                        _with1.AppendLine("<td style='' title='" + HttpUtility.HtmlEncode(sTitle) + "'>" + HttpUtility.HtmlEncode(tlkup) + "</td>");
                        _with1.AppendLine("        <td style=''>&nbsp</td>");

                        // Status precedence is Closed, then Cancelled, then fb_ActionStatus "N" as
                        // Unverified and "Y" as Verified.
                        if (drs["fb_ClosedStatus"].ToString() == "Y")
                        {
                            _with1.AppendLine("<td style=''><div class='Pre-Consult RowLegend'>Closed</div></td>");
                        }
                        else if (drs["fb_CancStatus"].ToString() == "Y")
                        {
                            _with1.AppendLine("<td style=''><div class='Consulted RowLegend'>Cancelled</div></td>");
                        }
                        else if (drs["fb_ActionStatus"].ToString() == "N")
                        {
                            _with1.AppendLine("<td style=''><div class='Reserved RowLegend'>Unverified</div></td>");
                        }
                        else if (drs["fb_ActionStatus"].ToString() == "Y")
                        {
                            _with1.AppendLine("<td style=''><div class='Arrived RowLegend'>Verified</div></td>");
                        }

                        _with1.AppendLine("        <td style=''>&nbsp</td>");

                        // Same data- attributes as the pending table, without data-editDate.
                        DataAttributes = "data-ipno='" + HttpUtility.HtmlEncode(drs["fb_IpNo"]) + "' ";
                        DataAttributes = DataAttributes + "data-ptno='" + HttpUtility.HtmlEncode(drs["fb_PtNo"]) + "' ";
                        DataAttributes = DataAttributes + "data-formno='" + HttpUtility.HtmlEncode(drs["fb_formSlNo"]) + "' ";
                        DataAttributes = DataAttributes + "data-fbslno='" + HttpUtility.HtmlEncode(drs["fb_pfbSlNo"]) + "' ";
                        DataAttributes = DataAttributes + "data-fbDate='" + HttpUtility.HtmlEncode(drs["consultOrDischDate"]) + "' ";


                        _with1.AppendLine("<td style='white-space:initial;width:2%;'><img src='../Img/Clear.png' style='display:none' class='PLink' " + DataAttributes + " title='Cancel Patient Feedback'></td>");
                        // Button rules match the pending table: no attach button for closed,
                        // cancelled or no-rights rows, and cancel or revert for the rest unless
                        // closed or without rights.
                        if (drs["fb_ClosedStatus"].ToString() == "Y" | drs["fb_CancStatus"].ToString() == "Y" | drs["rights"].ToString() == "false")
                        {
                            _with1.AppendLine("<td style='width:5%;'></td>");
                        }
                        else
                        {
                            _with1.AppendLine("<td style='width:5%;'><img src='../Img/Clip.png' id='FBAttach'  class='NewButton'   title='Attach Patient Feedback'><input type ='hidden' id='hdnPfbSlNo' value=" + drs["fb_pfbSlNo"] + " /></td>");
                        }

                        _with1.AppendLine("        <td style=''>&nbsp</td>");
                        if (drs["fb_ClosedStatus"].ToString() == "Y" | drs["rights"].ToString() == "false")
                        {
                            _with1.AppendLine("<td style='width:5%;'></td>");
                        }
                        else
                        {
                            if (drs["fb_CancStatus"].ToString() == "N")
                            {
                                _with1.AppendLine("<td style='white-space:initial;width:5%;'><img src='../Img/Clear.png' id='close'   class='NewButton'  title='Cancel Patient Feedback'><input type ='hidden' id='hdnPfbSlNo' value=" + drs["fb_pfbSlNo"] + " /></td>");
                            }
                            else
                            {
                                _with1.AppendLine("<td style=''><img src='../Img/Approved.png' id='Revert'  class='NewButton'  title='Revert Patient Feedback'><input type ='hidden' id='hdnPfbSlNo' value=" + drs["fb_pfbSlNo"] + " /></td>");
                            }
                        }

                        DataAttributes = "";
                        _with1.AppendLine("</tr>");
                    }
                }

                // The loop ends after one pass unless the in-patient completed checkbox is ticked,
                // and always after the second pass.
                if (!(n == 0 & chkCompleted == "Y" & Type == "I"))
                {
                    break;
                }
                dtFilter = CompletedFeedBackALL;
                n = 1;
            }

            // Empty message when neither pass drew a row with fb_PendStatus "N".
            if (cnt == 0)
            {
                _with1.AppendLine("<tr>");
                _with1.AppendLine("<td colspan='20' style='text-align:center;white-space:initial; width:5%;'>No Feedbacks !</td>");
                _with1.AppendLine("</tr>");
            }

            _with1.AppendLine("        </tbody></table>");
            _with1.AppendLine("    </div>");

            // Closes DivDashBoardOP, which was opened before the first table.
            _with1.AppendLine(" </div>");
            //Ends Here

            int NonDischargedCount = 0;


            //  Start Summary


            int RegularCount = 0;
            int RegularTotal = 0;
            DataTable AllFB = new DataTable();
            int NonDischargedTotal = 0;
            // The summary replaces Status: AllFB passes an empty status and the pending lists pass
            // "PAll". So the figures do not follow the Status filter used by the tables.
            AllFB = PFeedBack.GetFeedBackList(Session["UserCode"].ToString(), DtFrom, DtTo, Type, "", "", "", "");
            PendingFeedBack = PFeedBack.GetFeedBackList(Session["UserCode"].ToString(), DtFrom, DtTo, Type, "PAll", "", "", "");
            // CompletedFeedBack is reloaded here as the non-discharged variant of the query with
            // an empty status. In the summary it no longer holds what the second table drew.
            CompletedFeedBack = PFeedBack.GetFeedBackList(Session["UserCode"].ToString(), DtFrom, DtTo, Type, "", "", "NoFilter", " A.DISC_DATE is null");
            // PendingFeedBackALL is likewise reloaded with "PAll" instead of "P" + Status.
            PendingFeedBackALL = PFeedBack.GetFeedBackList(Session["UserCode"].ToString(), DtFrom, DtTo, Type, "PAll", "", "NoFilter", " A.DISC_DATE is null");
            _with1.AppendLine("         <div id='DivRightSummary' class='LGShadow' style='top; 101px;' >                  ");
            _with1.AppendLine("    <div id='DivSummaryCap' style=''>  ");
            _with1.AppendLine("           <img id='imgSummExpand' src='../img/Hide.png' alt='' style='top: 225px; position: absolute; left: -3px;'>  ");
            _with1.AppendLine("      </div>  ");
            _with1.AppendLine(" \t<h1 style='margin-top: 0px;'>Summary Informations</h1>             ");
            _with1.AppendLine("      <!-- Summary Values and Notes -->                               ");
            _with1.AppendLine("     <div class='SummaryMain'>                                        ");

            // For each summary figure, RegularCount holds the count from the regular list and
            // NonDischargedCount the count from the non-discharged list when the matching
            // checkbox is ticked; the figure shown is their sum.
            if (chkPending == "Y" & Type == "I")
            {
                // The pending figure counts rows that are neither cancelled nor closed and that
                // the user has rights to, in each list. For example, 4 regular and 2
                // non-discharged rows show 6.
                NonDischargedCount = PendingFeedBackALL.Select("[fb_CancStatus]='N' AND [fb_ClosedStatus]='N'  AND [rights]='true'").Count();
                RegularCount = PendingFeedBack.Select("[fb_CancStatus]='N' AND [fb_ClosedStatus]='N' AND [rights]='true'").Count();
            }
            else
            {
                RegularCount = PendingFeedBack.Select("[fb_CancStatus]='N' AND [fb_ClosedStatus]='N'  AND [rights]='true'").Count();
            }

            // RegularTotal gathers the regular counts of every category, and NonDischargedTotal
            // the non-discharged counts; the total at the end adds the two.
            RegularTotal = RegularTotal + RegularCount;

            // NonDischargedCount is still 0 here when the box is unticked, so the figure is the
            // regular count alone.
            _with1.AppendLine("     \t<div  class='SummaryCount'>" + (RegularCount + NonDischargedCount) + "</div>");
            _with1.AppendLine("         <div class='SummaryNote'>Pending Feedbacks</div>");
            _with1.AppendLine("     </div>");
            // Cleared before the next figure; every branch below assigns RegularCount again.
            RegularCount = 0;
            // The non-discharged part of every category is also added into NonDischargedTotal,
            // which becomes the "Non-discharged Feedbacks" figure.
            NonDischargedTotal = NonDischargedTotal + NonDischargedCount;
            // Must be zeroed, because the next figure's else branch does not assign
            // NonDischargedCount. Without this the pending non-discharged count would be counted
            // again.
            NonDischargedCount = 0;
            if (chkCompleted == "Y" & Type == "I")
            {
                // The verified figure counts fb_ActionStatus "Y" rows that are neither cancelled
                // nor closed, with no rights filter.
                NonDischargedCount = CompletedFeedBack.Select("[fb_ActionStatus]='Y' AND [fb_CancStatus]='N' AND [fb_ClosedStatus]='N'").Count();
                RegularCount = AllFB.Select("[fb_ActionStatus]='Y' AND [fb_CancStatus]='N' AND [fb_ClosedStatus]='N'").Count();
            }
            else
            {
                RegularCount = AllFB.Select("[fb_ActionStatus]='Y' AND [fb_CancStatus]='N' AND [fb_ClosedStatus]='N'").Count();
            }

            RegularTotal = RegularTotal + RegularCount;
            _with1.AppendLine("     <div class='SummaryMain'>                                        ");
            _with1.AppendLine("     \t<div  class='SummaryCount'>" + (RegularCount + NonDischargedCount) + "</div>");
            _with1.AppendLine("         <div class='SummaryNote'>Verified Feedbacks</div> ");
            _with1.AppendLine("     </div>");

            NonDischargedTotal = NonDischargedTotal + NonDischargedCount;
            // Zeroed for the same reason: the unverified figure's else branch leaves
            // NonDischargedCount untouched.
            NonDischargedCount = 0;
            if (chkCompleted == "Y" & Type == "I")
            {
                // Unverified also requires fb_PendStatus "N", the same rows the second table
                // draws.
                NonDischargedCount = CompletedFeedBack.Select("[fb_ActionStatus]='N' AND [fb_PendStatus]='N' AND [fb_CancStatus]='N' AND [fb_ClosedStatus]='N'").Count();
                RegularCount = AllFB.Select("[fb_ActionStatus]='N' AND [fb_PendStatus]='N' AND [fb_CancStatus]='N' AND [fb_ClosedStatus]='N'").Count();
            }
            else
            {
                RegularCount = AllFB.Select("[fb_ActionStatus]='N' AND [fb_PendStatus]='N' AND [fb_CancStatus]='N' AND [fb_ClosedStatus]='N'").Count();
            }

            RegularTotal = RegularTotal + RegularCount;
            _with1.AppendLine("      <div class='SummaryMain'>                                       ");
            _with1.AppendLine("     \t<div   class='SummaryCount'>" + (RegularCount + NonDischargedCount) + "</div> ");
            _with1.AppendLine("         <div class='SummaryNote'>Unverified Feedbacks</div>");
            _with1.AppendLine("     </div>  ");

            NonDischargedTotal = NonDischargedTotal + NonDischargedCount;
            // Zeroed, because the cancelled figure assigns NonDischargedCount only when a checkbox
            // applies.
            NonDischargedCount = 0;

            // With both boxes ticked the non-discharged cancelled count adds the rows from both
            // lists, as the closed figure below does.
            if (chkCompleted == "Y" & chkPending == "Y" & Type == "I")
            {
                NonDischargedCount = CompletedFeedBack.Select("[fb_CancStatus]='Y' AND [fb_PendStatus]='N' AND [fb_ClosedStatus]='N'").Count() + PendingFeedBackALL.Select("[fb_CancStatus]='Y'  AND [fb_ClosedStatus]='N'  AND [rights]='true'").Count();
            }
            else if (chkPending == "Y" & Type == "I")
            {
                NonDischargedCount = PendingFeedBackALL.Select("[fb_CancStatus]='Y'  AND [fb_ClosedStatus]='N'  AND [rights]='true'").Count();
            }
            else if (chkCompleted == "Y" & Type == "I")
            {
                NonDischargedCount = CompletedFeedBack.Select("[fb_CancStatus]='Y' AND [fb_PendStatus]='N' AND [fb_ClosedStatus]='N'").Count();
            }

            // The regular cancelled count joins two lists. It adds the AllFB rows that are
            // cancelled, not closed and have fb_PendStatus "N" to the PendingFeedBack rows that
            // are cancelled, not closed and permitted; for example, 2 and 1 give 3.
            RegularCount = AllFB.Select("[fb_CancStatus]='Y' AND [fb_PendStatus]='N' AND [fb_ClosedStatus]='N'").Count() + PendingFeedBack.Select("[fb_CancStatus]='Y' AND [fb_ClosedStatus]='N'  AND [rights]='true'").Count();
            RegularTotal = RegularTotal + RegularCount;
            _with1.AppendLine("     <div class='SummaryMain'>                                        ");
            _with1.AppendLine("     \t<div  class='SummaryCount'>" + (RegularCount + NonDischargedCount) + "</div>");
            _with1.AppendLine("         <div class='SummaryNote'>Cancelled Feedbacks </div> ");
            _with1.AppendLine("     </div> ");
            NonDischargedTotal = NonDischargedTotal + NonDischargedCount;
            // Zeroed, because the closed figure's branches assign NonDischargedCount only when a
            // checkbox applies.
            NonDischargedCount = 0;
            if (chkCompleted == "Y" & chkPending == "Y" & Type == "I")
            {
                // With both boxes ticked the closed count adds the non-discharged rows from both
                // lists, like the cancelled figure above.
                NonDischargedCount = CompletedFeedBack.Select("[fb_ClosedStatus]='Y' AND [fb_PendStatus]='N'").Count() + PendingFeedBackALL.Select("[fb_ClosedStatus]='Y'  AND [rights]='true'").Count();
            }
            else if (chkPending == "Y" & Type == "I")
            {
                NonDischargedCount = PendingFeedBackALL.Select("[fb_ClosedStatus]='Y'  AND [rights]='true'").Count();
            }
            else if (chkCompleted == "Y" & Type == "I")
            {
                NonDischargedCount = CompletedFeedBack.Select("[fb_ClosedStatus]='Y' AND [fb_PendStatus]='N'").Count();
            }

            // The regular closed count adds the AllFB rows with fb_PendStatus "N" to the permitted
            // PendingFeedBack rows, in the same way as the cancelled figure.
            RegularCount = AllFB.Select("[fb_ClosedStatus]='Y' AND [fb_PendStatus]='N'").Count() + PendingFeedBack.Select("[fb_ClosedStatus]='Y'  AND [rights]='true'").Count();
            RegularTotal = RegularTotal + RegularCount;
            _with1.AppendLine("     <div class='SummaryMain'>                                        ");
            _with1.AppendLine("     \t<div  class='SummaryCount'>" + (RegularCount + NonDischargedCount) + "</div>");
            _with1.AppendLine("         <div class='SummaryNote'>Closed Feedbacks</div>  ");
            _with1.AppendLine("     </div> ");
            NonDischargedTotal = NonDischargedTotal + NonDischargedCount;
            // The non-discharged figure is shown only for in-patients; for out-patients
            // NonDischargedTotal can still be non-zero only if a checkbox came in as "Y", and the
            // total would still include it.
            if (Type == "I")
            {
                _with1.AppendLine("     <div class='SummaryMain'>                                        ");
                _with1.AppendLine("     \t<div  class='SummaryCount' style='background-color:#267397'>" + NonDischargedTotal + "</div>");
                _with1.AppendLine("         <div class='SummaryNote'>Non-discharged Feedbacks</div>  ");
                _with1.AppendLine("     </div> ");
            }


            // The non-discharged counts are added to the regular total, e.g. RegularTotal 12 and
            // NonDischargedTotal 3 show a total of 15.
            _with1.AppendLine("     <div class='SummaryMain'>                                        ");
            _with1.AppendLine("     \t<div class='SummaryCount'>" + (RegularTotal + NonDischargedTotal) + "</div>");
            _with1.AppendLine("         <div class='SummaryNote'><b class='DocName'>Total Feedbacks</b></div> ");
            _with1.AppendLine("     </div>");

            _with1.AppendLine(" </div> ");

            // The dashboard reaches the client only through this single write.
            Response.Write(_with1.ToString());

        }
        catch (Exception ex)
        {

            // Logs the method name, message and raw URL with the exception. Nothing is rethrown
            // and this method writes nothing to the response.
            new GenFunction().AddToLogFile("Method : " + System.Reflection.MethodBase.GetCurrentMethod().Name + " , Exception: " + ex.Message + " Exception Path : " + HttpContext.Current.Request.RawUrl, ex, "",
            "");
        }
    }
}
