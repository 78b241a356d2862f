/*
 * Checks the feedback dashboard for admissions and visits against the seeded rows. It covers which
 * feedbacks reach the pending table and which reach the filled-in one, how status, checkboxes and
 * date range change them, and the summary figures. Rows are compared by feedback serial in row
 * order.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class FeedBackTests : SiteTest
{
    /// <summary>
    /// In-patient feedbacks of admissions discharged in this range, IP1 and IP2; the open admission
    /// IP3 and the earlier discharge of IP4 stay out.
    /// </summary>
    const string InPatients = "Mode=FB_GetFeedBacks&Type=I&FDate=01/03/2024&TDate=12/03/2024&Status=All";

    /// <summary>
    /// A row without data-fbslno, such as an empty-table message, gives an empty string.
    /// </summary>
    static string[] Serials(string[] rows)
    {
        return rows.Select(r => Regex.Match(r, "data-fbslno='(\\d+)'").Groups[1].Value).ToArray();
    }

    [Fact]
    public void InPatientDashboardSplitsPendingAndFilledInFeedbacks()
    {
        string html = Get(InPatients);
        string[] pending = Rows(html, "tblOpWaiting", "tblFBCompleted");
        string[] filled = Rows(html, "tblFBCompleted");

        // Pending 2 is on a bed the user has no rights on, so it is left out of the first table.
        Assert.Equal(new[] { "1", "14" }, Serials(pending));
        Assert.Contains("Mr. Arun", pending[0]);
        Assert.Contains("<span class='UserName span1' >D</span>", pending[0]);
        // The stored form name is lower case; the title shows it title-cased, and the cell cuts it
        // to its first 19 characters plus three dots.
        Assert.Contains("title='Patient Satisfaction Survey Form'>Patient Satisfactio...</td>", pending[0]);
        Assert.Contains("Pending</div>", pending[0]);
        Assert.Contains("id='FBAttach'", pending[0]);
        // Feedback 14 is both pending and cancelled, and shows as cancelled with a revert link.
        Assert.Contains("Cancelled</div>", pending[1]);
        Assert.Contains("id='Revert'", pending[1]);

        // Unlike the pending table, this one keeps IP2's feedback 4.
        Assert.Equal(new[] { "3", "4", "5", "6" }, Serials(filled));
        Assert.Contains("Verified</div>", filled[0]);
        Assert.Contains(" 11/03/2024</td>", filled[0]);
        Assert.Contains("Unverified</div>", filled[1]);
        Assert.DoesNotContain("id='FBAttach'", filled[1]); // no rights on IP2's bed
        Assert.Contains("Cancelled</div>", filled[2]);
        Assert.Contains("Closed</div>", filled[3]);

        var summary = Summary(html);
        Assert.Equal(1, summary["Pending Feedbacks"]);
        Assert.Equal(1, summary["Verified Feedbacks"]);
        Assert.Equal(1, summary["Unverified Feedbacks"]);
        Assert.Equal(2, summary["Cancelled Feedbacks"]);
        Assert.Equal(1, summary["Closed Feedbacks"]);
        Assert.Equal(0, summary["Non-discharged Feedbacks"]);
        // Six is feedbacks 1, 14, 3, 4, 5 and 6; feedback 2, dropped from the pending table, is
        // not counted.
        Assert.Equal(6, summary["Total Feedbacks"]);
    }

    [Fact]
    public void NonDischargedCheckboxesAddTheOpenAdmissionsRows()
    {
        // Both checkboxes add the open admission IP3: its pending feedback 7 goes to the first
        // table and its verified feedback 8 to the second.
        string html = Get(InPatients + "&chkPending=Y&chkCompleted=Y");

        Assert.Equal(new[] { "1", "14", "7" }, Serials(Rows(html, "tblOpWaiting", "tblFBCompleted")));
        Assert.Equal(new[] { "3", "4", "5", "6", "8" }, Serials(Rows(html, "tblFBCompleted")));
        Assert.Contains("checked id='chkDiscPending'", html);
        var summary = Summary(html);
        Assert.Equal(2, summary["Pending Feedbacks"]);
        Assert.Equal(2, summary["Verified Feedbacks"]);
        Assert.Equal(2, summary["Non-discharged Feedbacks"]);
        Assert.Equal(8, summary["Total Feedbacks"]);

        // With only chkPending, the second table is unchanged and the total gains just feedback 7.
        html = Get(InPatients + "&chkPending=Y");
        Assert.Equal(new[] { "3", "4", "5", "6" }, Serials(Rows(html, "tblFBCompleted")));
        Assert.Equal(7, Summary(html)["Total Feedbacks"]);
    }

    [Fact]
    public void StatusFilterAndDateRange()
    {
        // A status beginning with "P" keeps only feedbacks still to be filled in, so the
        // verification table is empty; the summary does not follow the filter.
        string html = Get("Mode=FB_GetFeedBacks&Type=I&FDate=01/03/2024&TDate=12/03/2024&Status=Pending");
        Assert.Equal(new[] { "1", "14" }, Serials(Rows(html, "tblOpWaiting", "tblFBCompleted")));
        Assert.Contains("No Feedbacks !", Rows(html, "tblFBCompleted").Single());
        Assert.Equal(6, Summary(html)["Total Feedbacks"]);

        // IP4 was discharged on 01/01/2024.
        html = Get("Mode=FB_GetFeedBacks&Type=I&FDate=01/01/2024&TDate=12/03/2024&Status=All");
        // Moving the start back to IP4's discharge adds its unverified feedback 9.
        Assert.Equal(new[] { "3", "4", "5", "6", "9" }, Serials(Rows(html, "tblFBCompleted")));
        // Without TDate, the range no longer reaches the later discharges, leaving feedback 9
        // alone.
        Assert.Equal(new[] { "9" }, Serials(Rows(Get("Mode=FB_GetFeedBacks&Type=I&FDate=01/01/2024&Status=All"), "tblFBCompleted")));
    }

    [Fact]
    public void OutPatientDashboardListsVisitFeedbacks()
    {
        // Visit feedbacks are 10 and 12 of V1, and 11 and 13 of V3. V3's patient has the OPD type
        // the user lacks, so pending feedback 11 is left out while filled-in feedback 13 stays.
        string html = Get("Mode=FB_GetFeedBacks&Type=O&FDate=01/03/2024&TDate=12/03/2024&Status=All");
        string[] pending = Rows(html, "tblOpWaiting", "tblFBCompleted");
        string[] filled = Rows(html, "tblFBCompleted");

        Assert.Equal(new[] { "10" }, Serials(pending));
        Assert.Contains("Gopal", pending[0]);
        Assert.Contains("9000000007</td>", pending[0]);
        // data-fbDate carries the visit's date, not either of the feedback's own dates.
        Assert.Contains("data-fbDate='10/03/2024'", pending[0]);
        Assert.Equal(new[] { "12", "13" }, Serials(filled));
        Assert.Contains("Verified</div>", filled[0]);
        Assert.Contains("Unverified</div>", filled[1]);
        Assert.DoesNotContain("IP #", html);

        var summary = Summary(html);
        Assert.Equal(1, summary["Pending Feedbacks"]);
        Assert.Equal(1, summary["Verified Feedbacks"]);
        Assert.Equal(1, summary["Unverified Feedbacks"]);
        Assert.False(summary.ContainsKey("Non-discharged Feedbacks"));
        Assert.Equal(3, summary["Total Feedbacks"]);
    }
}
