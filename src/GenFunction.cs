using System;
using System.Globalization;
using System.IO;
using System.Web;

/// <summary>
/// General helpers shared by the pages: date parsing, gender text and the error log.
/// </summary>
public class GenFunction
{
    /// <summary>
    /// Parses value exactly in format with the invariant culture. An empty, null or unparseable
    /// value returns false and leaves result as it was.
    /// </summary>
    public bool ConvertToDate(string value, ref DateTime result, string format)
    {
        DateTime parsed;
        if (!DateTime.TryParseExact(value, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
            return false;
        result = parsed;
        return true;
    }

    public string GetGender(string code)
    {
        switch (code)
        {
            case "M":
                return "Male";
            case "F":
                return "Female";
            default:
                return "";
        }
    }

    /// <summary>
    /// Appends one line (time, message, the exception's type and message, then each detail that
    /// is not empty) to App_Data/ErrorLog.txt under the application root.
    /// </summary>
    public void AddToLogFile(string message, Exception ex, string detail = "", string moreDetail = "")
    {
        string folder = Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data");
        Directory.CreateDirectory(folder);
        string entry = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + " " + message + " [" + ex.GetType().FullName + ": " + ex.Message + "]";
        if (!string.IsNullOrEmpty(detail))
            entry = entry + " " + detail;
        if (!string.IsNullOrEmpty(moreDetail))
            entry = entry + " " + moreDetail;
        File.AppendAllText(Path.Combine(folder, "ErrorLog.txt"), entry.Replace(Environment.NewLine, " ") + Environment.NewLine);
    }
}
