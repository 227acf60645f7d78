/*
 * Wraps the Win32 private-profile API so that one INI file, fixed when the object is built, can be
 * read and written by section and key.
 */
using System.Text;
using System.Security;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Ini
{
public class IniFile
{
	public string path;
	
	[DllImport("kernel32")]
	static extern long WritePrivateProfileString(string section, 
               string key, string val, string filePath);

	[DllImport("kernel32")]
    static extern int GetPrivateProfileString(string section, 
                 string key, string def, StringBuilder retVal,
			     int size, string filePath);

	public IniFile(string INIPath)
	{
		path = INIPath;
	}
	
	//Properly called by C# to write value
	public void IniWriteValue(string Section, string Key, string Value)
	{
		// Writing creates the section and the key if they are absent. The call's result is not
		// checked.
		WritePrivateProfileString(Section, Key, Value, this.path);
	}
	
	//Properly called by C# to read value
	public string IniReadValue(string Section, string Key)
	{
		// Values longer than the 255-character buffer come back truncated, and a missing key or
		// file yields the empty default.
		StringBuilder temp = new StringBuilder(255);
		GetPrivateProfileString(Section, Key, "", temp, 
                             255, this.path);
		return temp.ToString();
	}

}

} // end namespace Ini
