/*
 * Base class of the page tests. Before each test its constructor empties every table and reseeds
 * the same rows; the tests then request the running site over HTTP, signing in first, and cut the
 * returned HTML into table rows and summary figures. Test parallelization is switched off because
 * all tests rewrite the one shared database.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the site that start.sh serves on 127.0.0.1:8080. Every test starts from the same rows:
/// user U1 (employee E1) holds bed B1 and OPD type OPD1; B2 and OPD2 belong to E2.
/// </summary>
public abstract class SiteTest
{
    /// <summary>
    /// The folder holding Web.config, where the site writes App_Data/ErrorLog.txt.
    /// </summary>
    protected static readonly string Root = FindRoot();
    const string ConnectionString = "Host=localhost;Database=pfeedback;Username=pfeedback;Password=pfeedback";

    protected SiteTest()
    {
        // One TRUNCATE empties all the tables at once, so each test sees only the rows below.
        Exec("TRUNCATE HOSPITALSETTINGS, PFSETTINGS, PATIENT, ROOMTYPE, BED, DEPARTMENT, SPECIALITY, DOCTOR, IPADMISS, DISREQUESTDETL, VISITDETL, OPDMASTER, PFOPDTYPERIGHTS, PFROOMRIGHTS, USEREMPLINK, FBFORM, PATIENTFEEDBACK");
        Insert("HOSPITALSETTINGS", Row("/photos", "Time"));
        // Hospital H1, the one sign-in uses, with OPD rights setting 'N'.
        Insert("PFSETTINGS", Row("H1", "N"));
        Insert("USEREMPLINK", Row("U1", "E1"), Row("U2", "E2"));
        Insert("ROOMTYPE", Row("RT1", "Deluxe"));
        Insert("BED", Row("B1", "RT1"), Row("B2", "RT1"));
        Insert("PFROOMRIGHTS", Row("B1", "E1"), Row("B2", "E2"));
        Insert("DEPARTMENT", Row("D1", "Cardiology"), Row("D2", "Neurology"));
        Insert("SPECIALITY", Row("S1", "D1"), Row("S2", "D2"));
        Insert("DOCTOR", Row("DR1", "Mehta", "S1"), Row("DR2", "Rao", "S2"));
        Insert("PATIENT",
            Row("P1", "Mr.", "Arun", "M", 30, 0, 0, "p1.jpg", "9000000001"),
            Row("P2", "Mrs", "Beena", "F", 41, 2, 0, null, "9000000002"),
            Row("P3", "Mr.", "Chandran", "M", 45, 0, 3, null, "9000000003"),
            Row("P4", "Ms.", "Devi", "F", 20, 0, 0, null, "9000000004"),
            Row("P5", "Mr.", "Eapen", "M", 0, 5, 0, null, "9000000005"),
            Row("P6", "Mrs.", "Fathima", "F", 60, 0, 0, null, "9000000006"),
            Row("P7", "Mr.", "Gopal", "M", 52, 0, 0, null, "9000000007"),
            Row("P8", "Ms.", "Hema", "F", 33, 0, 0, null, "9000000008"));
        // IP3 and IP5 have no discharge date, so they are the admissions still open; IP4's
        // discharge lies before the tests' ranges.
        Insert("IPADMISS",
            Row("IP1", "P1", "B1", "DR1", D("01/03/2024"), D("10/03/2024"), "Y"),
            Row("IP2", "P2", "B2", "DR1", D("02/03/2024"), D("12/03/2024"), "N"),
            Row("IP3", "P3", "B1", "DR2", D("05/03/2024"), null, "Y"),
            Row("IP4", "P4", "B1", null, D("01/12/2023"), D("01/01/2024"), "N"),
            Row("IP5", "P5", "B1", "DR1", D("06/03/2024"), null, "Y"),
            Row("IP6", "P6", "B1", null, D("03/03/2024"), D("12/03/2024"), "N"));
        // IP5's discharge request is dated the day of the run, which the unparseable-date test
        // relies on.
        Insert("DISREQUESTDETL", Row("IP1", D("11/03/2024")), Row("IP2", D("11/03/2024")), Row("IP3", D("11/03/2024")), Row("IP5", DateTime.Today));
        // The user's OPD1 covers two patients, and OPD2 covers the third.
        Insert("OPDMASTER", Row("P7", "OPD1"), Row("P1", "OPD1"), Row("P8", "OPD2"));
        Insert("PFOPDTYPERIGHTS", Row("OPD1", "E1"), Row("OPD2", "E2"));
        // Columns are visit, patient, doctor, date, status, VSC_FIRST and token; V5 lies after
        // every range the tests use.
        Insert("VISITDETL",
            Row("V1", "P7", "DR1", D("10/03/2024"), "C", "R", 5),
            Row("V2", "P1", "DR2", D("11/03/2024"), "V", "F", 7),
            Row("V3", "P8", "DR1", D("10/03/2024"), "A", "F", 8),
            Row("V4", "P7", "DR1", D("11/03/2024"), "X", "R", 9),
            Row("V5", "P7", "DR1", D("20/03/2024"), "O", "R", 10));
        // Form names are stored in lower case.
        Insert("FBFORM", Row(1, "patient satisfaction survey form"), Row(2, "discharge form"));
        // Serial, patient, admission, visit, form, type, pending, verified, cancelled, closed.
        Insert("PATIENTFEEDBACK",
            Feedback(1, "P1", "IP1", null, "Y", "N", "N", "N"),
            Feedback(2, "P2", "IP2", null, "Y", "N", "N", "N"),
            Feedback(3, "P1", "IP1", null, "N", "Y", "N", "N"),
            Feedback(4, "P2", "IP2", null, "N", "N", "N", "N"),
            Feedback(5, "P1", "IP1", null, "N", "N", "Y", "N"),
            Feedback(6, "P1", "IP1", null, "N", "N", "N", "Y"),
            Feedback(7, "P3", "IP3", null, "Y", "N", "N", "N"),
            Feedback(8, "P3", "IP3", null, "N", "Y", "N", "N"),
            Feedback(9, "P4", "IP4", null, "N", "N", "N", "N"),
            Feedback(10, "P7", null, "V1", "Y", "N", "N", "N"),
            Feedback(11, "P8", null, "V3", "Y", "N", "N", "N"),
            Feedback(12, "P7", null, "V1", "N", "Y", "N", "N"),
            Feedback(13, "P8", null, "V3", "N", "N", "N", "N"),
            Feedback(14, "P1", "IP1", null, "Y", "N", "Y", "N"));
    }

    /// <summary>
    /// Serial 1 uses form 1 and the rest use form 2; the type is 'OP' without an admission and 'IP'
    /// with one, and every feedback gets the same two dates.
    /// </summary>
    static object[] Feedback(int serial, string patient, string admission, string visit, string pending, string verified, string cancelled, string closed)
    {
        return Row(serial, patient, admission, visit, serial == 1 ? 1 : 2, admission == null ? "OP" : "IP", pending, verified, cancelled, closed, D("11/03/2024"), D("12/03/2024"));
    }

    protected static object[] Row(params object[] values) { return values; }

    /// <summary>
    /// Parses day/month/year text with the invariant culture.
    /// </summary>
    protected static DateTime D(string date) { return DateTime.ParseExact(date, "dd/MM/yyyy", CultureInfo.InvariantCulture); }

    /// <summary>
    /// Sends one INSERT per row with positional parameters, so each row must list every column in
    /// the table's order.
    /// </summary>
    protected static void Insert(string table, params object[][] rows)
    {
        foreach (object[] row in rows)
            Exec("INSERT INTO " + table + " VALUES (" + string.Join(", ", row.Select((v, i) => "@p" + i)) + ")", row);
    }

    protected static void Exec(string sql, params object[] values)
    {
        using (var connection = new NpgsqlConnection(ConnectionString))
        using (var command = new NpgsqlCommand(sql, connection))
        {
            for (int i = 0; i < values.Length; i++)
                command.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
            connection.Open();
            command.ExecuteNonQuery();
        }
    }

    /// <summary>Signs in through the stand-in (unless user is null), then requests the page.</summary>
    protected static string Get(string query, string user = "U1")
    {
        // A fresh cookie container per call carries the sign-in cookie to the page request and to
        // no other call.
        using (var client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri("http://127.0.0.1:8080/") })
        {
            // A null user skips sign-in, as the sign-in test needs.
            if (user != null)
                Assert.Contains("Signed in", client.GetStringAsync("stubs/SignIn.aspx?UserCode=" + user + "&HoCode=H1").Result);
            return client.GetStringAsync("src/PFAjaxRequest.aspx?" + query).Result;
        }
    }

    /// <summary>The summary panel's figures by their notes.</summary>
    protected static Dictionary<string, int> Summary(string html)
    {
        // Matching starts at DivRightSummary; each count and its note, past an optional b tag,
        // becomes one entry keyed by the trimmed note. A repeated note makes ToDictionary throw.
        return Regex.Matches(html.Substring(html.IndexOf("DivRightSummary")), @"SummaryCount'[^>]*>(\d+)</div>\s*<div class='SummaryNote'>(?:<b[^>]*>)?([^<]+)")
            .ToDictionary(m => m.Groups[2].Value.Trim(), m => int.Parse(m.Groups[1].Value));
    }

    /// <summary>The table rows of the part of html that lies between two markers.</summary>
    protected static string[] Rows(string html, string from, string to = "DivRightSummary")
    {
        int start = html.IndexOf(from);
        // The part runs from the first marker to the next 'to' marker after it; a missing marker
        // makes this line throw.
        string part = html.Substring(start, html.IndexOf(to, start) - start);
        // The first piece is the text before any row and the second is the header row, so both are
        // skipped.
        return part.Split("<tr>").Skip(2).ToArray();
    }

    static string FindRoot()
    {
        string folder = AppContext.BaseDirectory;
        // Walks up from the test binaries' folder one parent at a time until Web.config is found.
        while (!File.Exists(Path.Combine(folder, "Web.config")))
            folder = Path.GetDirectoryName(folder);
        return folder;
    }
}
