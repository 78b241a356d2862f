/*
 * Requests the patient list without signing in and checks that the page returns empty text and
 * appends one log line naming the mode and a NullReferenceException.
 */
using System.IO;
using Xunit;

public class SignInTests : SiteTest
{
    [Fact]
    public void WithoutSignedInUserNothingIsReturnedAndTheFailureIsLogged()
    {
        string log = Path.Combine(Root, "App_Data", "ErrorLog.txt");
        int before = File.Exists(log) ? File.ReadAllLines(log).Length : 0;

        Assert.Equal("", Get("Mode=FB_GetPatientsList&Type=I", null));

        string[] lines = File.ReadAllLines(log);
        Assert.Equal(before + 1, lines.Length);
        Assert.Contains("FB_GetPatientsList", lines[before]);
        Assert.Contains("NullReferenceException", lines[before]);
    }
}
