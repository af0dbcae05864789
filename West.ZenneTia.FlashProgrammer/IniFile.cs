/*
 * Reads and writes key/value entries of one INI file, whose path is fixed at construction, through
 * the kernel32 profile-string functions. Write stores each value lowercased; Read gives an empty
 * string for a missing key or a null section.
 */
using System;

using System.Text;
using System.Runtime.InteropServices;

namespace West.ZenneTia.FlashProgrammer
{
    class IniFile
{
    private string _filePath;

    [DllImport("kernel32")]
    private static extern long WritePrivateProfileString(string strSection,
        string strKey, string strVal, string strFilePath);

    [DllImport("kernel32")]
    private static extern int GetPrivateProfileString(string strSection,
        string strKey, string strDefValue,StringBuilder strRetVal, 
        int nSize, string strFilePath);

    /// <summary>
    /// The path is passed unchanged to every profile-string call.
    /// </summary>
    public IniFile(string filePath)
    {
        _filePath = filePath;
    }

    public void Write(string strSection, string strKey, string strValue)
    {
        WritePrivateProfileString(strSection, strKey, strValue.ToLower(), _filePath);
    }

    public string Read(string strSection, string strKey)
    {
        // Values longer than this 255-character buffer come back truncated.
        StringBuilder strRetVal = new StringBuilder(255);

        if (strSection != null)
        {            
            GetPrivateProfileString(strSection, strKey, "",
                strRetVal, 255, _filePath);
        }
        
        return strRetVal.ToString();
    }
}
}
