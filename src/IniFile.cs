using System.IO;

/// <summary>
/// Reads values from an INI settings file. Section and key names are compared literally, so a
/// key such as "&lt;Server Name&gt;" keeps its angle brackets and spaces.
/// </summary>
public class IniFile
{
    private string _Path;

    public IniFile(string INIPath)
    {
        _Path = INIPath;
    }

    /// <summary>
    /// Read the value of Key in Section
    /// </summary>
    /// <param name="Section">Section name, without its brackets</param>
    /// <param name="Key">Key name, as written before '='</param>
    /// <returns>The trimmed value, or "" when the section or key is absent</returns>
    public string INIRead(string Section, string Key)
    {
        string sSection = "";
        foreach (string sLine in File.ReadAllLines(_Path))
        {
            string sText = sLine.Trim();
            if (sText.StartsWith("[") && sText.EndsWith("]"))
            {
                sSection = sText.Substring(1, sText.Length - 2).Trim();
            }
            else if (sSection == Section && sText.IndexOf('=') > 0 && sText.Substring(0, sText.IndexOf('=')).Trim() == Key)
            {
                return sText.Substring(sText.IndexOf('=') + 1).Trim();
            }
        }
        return "";
    }
}
