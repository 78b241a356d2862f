/*
 * Checks the patient list for each list type against the seeded rows. These are current
 * in-patients on the user's beds, visits limited by OPD type, department and the rights setting,
 * discharges in a period, and discharge requests of one day. Each comes with its empty message and
 * the summary panel.
 */
using System.Linq;
using Xunit;

public class PatientListTests : SiteTest
{
    [Fact]
    public void InPatientsInTheUsersRoomsAreListedWithTheSummary()
    {
        string html = Get("Mode=FB_GetPatientsList&Type=I");
        string[] rows = Rows(html, "tblIpList");

        // Only IP3 and IP5 are on bed B1 with no discharge, listed by admission number.
        Assert.Equal(2, rows.Length);
        Assert.Contains("<td>1</td>", rows[0]);
        Assert.Contains("<td id='ip_No' style=' white-space:initial;'>IP3</td>", rows[0]);
        Assert.Contains("Chandran&nbsp;<span class='UserName'", rows[0]);
        // Two is IP3's feedback count, feedbacks 7 and 8.
        Assert.Contains(">2</span></td>", rows[0]);
        // Age parts that are zero are left out: 45 years, 0 months, 3 days shows only years and
        // days.
        Assert.Contains(">45</span>Y <span style='color:orangered;white-space:initial;'>3</span>D / Male</td>", rows[0]);
        Assert.Contains(">Dr. Rao</td>", rows[0]);
        Assert.Contains("data-ptno='P3' data-ipno='IP3' data-adDate='05/03/2024' data-vscSlNo='' data-doCode='DR2'", rows[0]);
        Assert.Contains("<td>2</td>", rows[1]);
        Assert.Contains("Eapen</td>", rows[1]);
        // 0 years, 5 months, 0 days shows the months alone.
        Assert.Contains(">5</span>M  / Male</td>", rows[1]);
        Assert.Contains("Summary Informations", html);
    }

    [Fact]
    public void InPatientListLeavesOutOtherRoomsAndDischargedPatientsAndShowsTheEmptyRow()
    {
        string html = Get("Mode=FB_GetPatientsList&Type=I");
        Assert.DoesNotContain("IP2", html); // bed B2 is not the user's
        Assert.DoesNotContain("IP1", html); // discharged

        // U3 has no employee link, so no bed is theirs.
        Assert.Contains("No In Patients !", Get("Mode=FB_GetPatientsList&Type=I", "U3"));
    }

    [Fact]
    public void OutPatientsOfTheUsersOpdTypesAreListed()
    {
        // With setting 'N' and no OPD or department chosen, the visits in range of patients with
        // the user's OPD type OPD1 remain; V3's patient has OPD2.
        string html = Get("Mode=FB_GetPatientsList&Type=O&OPD=..Select..&Dept=..Select..&FDate=10/03/2024&TDate=11/03/2024");
        string[] rows = Rows(html, "tblIpList");

        Assert.Equal(2, rows.Length);
        Assert.Contains("<td style='white-space:initial;'>1</td>", rows[0]);
        Assert.Contains("Gopal&nbsp;<span", rows[0]);
        Assert.Contains(">Dr. Mehta</td>", rows[0]);
        Assert.Contains(">Cardiology</td>", rows[0]);
        // VSC_FIRST 'R' shows as Old and 'F' as New; status 'C' shows Consulted and 'V' shows
        // Arrived.
        Assert.Contains(">Old</td>", rows[0]);
        Assert.Contains("Consulted</div>", rows[0]);
        Assert.Contains("data-ipno='' data-ptno='P7' data-adDate='10/03/2024' data-vscSlNo='V1' data-doCode='DR1'", rows[0]);
        // The photo path is the hospital's image folder, then PatientPhoto, then the stored file
        // name.
        Assert.Contains("src='/photos/PatientPhoto/p1.jpg'", rows[1]);
        Assert.Contains(">Neurology</td>", rows[1]);
        Assert.Contains(">New</td>", rows[1]);
        Assert.Contains("Arrived</div>", rows[1]);
        Assert.DoesNotContain("<th>Token</th>", html);
        Assert.Contains("Summary Informations", html);
    }

    [Fact]
    public void OutPatientRightsSettingOpdAndDeptChoicesStatusAndTokenMode()
    {
        string both = "Mode=FB_GetPatientsList&Type=O&OPD=OPD1&Dept=D1&FDate=10/03/2024&TDate=11/03/2024";
        // Choosing department D1 keeps only V1, whose doctor's speciality is in D1; V2's doctor is
        // in D2.
        Assert.Equal(new[] { "V1" }, VisitsOf(Get(both)));
        Assert.Equal(new[] { "V1", "V2" }, VisitsOf(Get("Mode=FB_GetPatientsList&Type=O&OPD=OPD1&Dept=..Select..&FDate=10/03/2024&TDate=11/03/2024")));
        // OPD2 is not one of the user's OPD types, so under 'N' choosing it lists nothing.
        Assert.Contains("No Patient Waiting for Visit !", Get("Mode=FB_GetPatientsList&Type=O&OPD=OPD2&Dept=..Select..&FDate=10/03/2024&TDate=11/03/2024"));

        // Under any setting other than "N" the OPD choice and the user's OPD types do not apply.
        Exec("UPDATE PFSETTINGS SET PFC_OPDROOMRIGHTS = 'Y'");
        Assert.Equal(new[] { "V1", "V2", "V3" }, VisitsOf(Get("Mode=FB_GetPatientsList&Type=O&OPD=OPD2&Dept=..Select..&FDate=10/03/2024&TDate=11/03/2024")));
        // The department still applies: V1 and V3 both have a doctor in D1.
        Assert.Equal(new[] { "V1", "V3" }, VisitsOf(Get(both)));

        Exec("UPDATE HOSPITALSETTINGS SET HSC_APPOINTMENTMODE = 'Token'");
        string html = Get(both);
        Assert.Contains("<th>Token</th>", html);
        // Five is V1's token.
        Assert.Contains("<td style='white-space:initial;'>5</td>", html);
    }

    [Fact]
    public void DischargedInThePeriodIncludesTheLastDay()
    {
        string html = Get("Mode=FB_GetPatientsList&Type=DP&FDate=01/03/2024&TDate=12/03/2024");
        string[] rows = Rows(html, "tblIpList");

        // IP1 and IP6 are discharged in the period from the user's bed; IP2, discharged the same
        // day as IP6, is on B2.
        Assert.Equal(2, rows.Length);
        Assert.Contains("<td id='ip_No' style='white-space:initial;'>IP1</td>", rows[0]);
        Assert.Contains("<td title='Discharged Date' style='white-space:initial;'>10/03/2024</td>", rows[0]);
        Assert.Contains("data-DiscDate='10/03/2024'", rows[0]);
        Assert.Contains("<td id='ip_No' style='white-space:initial;'>IP6</td>", rows[1]);
        Assert.Contains("12/03/2024</td>", rows[1]);
        Assert.Contains("No Discharged Patients in this Period !", Get("Mode=FB_GetPatientsList&Type=DP&FDate=02/01/2024&TDate=29/02/2024"));
    }

    [Fact]
    public void DischargeRequestedOnOneDayAndAnUnparseableDateMeansToday()
    {
        // The requests of the FDate day are listed; IP5's, made on the day of the run, is not.
        string html = Get("Mode=FB_GetPatientsList&Type=D&FDate=11/03/2024&TDate=12/03/2024");
        string[] rows = Rows(html, "tblPatientList");

        Assert.Equal(2, rows.Length);
        Assert.Contains("<td>1</td>", rows[0]);
        Assert.Contains(">IP1</td>", rows[0]);
        Assert.Contains(">IP3</td>", rows[1]); // IP2 asked too, but its request flag is not 'Y'

        // An unparseable FDate falls back to the day of the run, when only IP5's request lies.
        Assert.Equal(new[] { "IP5" }, Rows(Get("Mode=FB_GetPatientsList&Type=D&FDate=not-a-date"), "tblPatientList")
            .Select(r => System.Text.RegularExpressions.Regex.Match(r, "IP\\d").Value));
    }

    [Fact]
    public void PatientListSummaryCountsEveryFeedbackOfThePeriod()
    {
        var summary = Summary(Get("Mode=FB_GetPatientsList&Type=DP&FDate=01/03/2024&TDate=12/03/2024"));

        // Unlike the dashboard, these figures count feedback 2 on the bed without rights, so
        // pending is two and the total seven.
        Assert.Equal(2, summary["Pending Feedbacks"]);
        Assert.Equal(1, summary["Verified Feedbacks"]);
        Assert.Equal(1, summary["Unverified Feedbacks"]);
        Assert.Equal(2, summary["Cancelled Feedbacks"]);
        Assert.Equal(1, summary["Closed Feedbacks"]);
        Assert.Equal(7, summary["Total Feedbacks"]);
    }

    // Under Mono a filtered DataTable.Select returns the rows ordered by the filtered column.
    static string[] VisitsOf(string html)
    {
        // Sorting makes the comparison independent of row order.
        return Rows(html, "tblIpList").Select(r => System.Text.RegularExpressions.Regex.Match(r, "data-vscSlNo='(\\w+)'").Groups[1].Value).OrderBy(v => v).ToArray();
    }
}
