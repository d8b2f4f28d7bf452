using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;
namespace TalsaRa {
#pragma warning disable IDE1006
	// The unmanaged object that holds the GCHandle of the session's SellazaAct7FW at offset 4.
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct SellazaAct7APIWrapper
	{
	}

	// The unmanaged object that holds the GCHandle of a WebBrowser at offset 0.
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct SellazaAct7BrowserModel
	{
	}

	internal partial class Module1
	{
		/// <summary>
		/// Created on the first Connect or SetFlag call; every other export fails while it is null.
		/// </summary>
		internal unsafe static SellazaAct7APIWrapper* ObjAct7APIWrapper = null;
		/// <summary>
		/// Zero-terminated UTF-16 buffers from NewArray; a null or empty path turns that log off.
		/// </summary>
		internal unsafe static char* g_tcLogPath = null;
		internal unsafe static char* g_tcErrorLogPath = null;
		internal unsafe static char* g_tcLastError = null;
		internal static int g_iExceptionType = 0;
		internal static bool g_bUseUTF8 = false;
		internal static bool g_bUseStripHtml2 = false;
		internal static bool g_bInitializedAssemblyResolver = false;

		/// <summary>
		/// The first four bytes are zeroed and the session's GCHandle is stored at offset 4, where
		/// AccessPtrSellazaAct7FW reads it.
		/// </summary>
		internal unsafe static SellazaAct7APIWrapper* CreateObjAct7APIWrapper(SellazaAct7APIWrapper* __this)
		{
			*(int*)__this = 0;
			*(int*)((nint)__this + 4) = ((IntPtr)GCHandle.Alloc(new SellazaAct7FW())).ToInt32();
			// InitializeAssemblyResolver guards itself, so repeated wrapper creation adds the
			// handler only once.
			InitializeAssemblyResolver();
			return __this;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool Connect(char* szDatabase, char* szUserName, char* szPassword)
		{
			bool result = false;
			if (ObjAct7APIWrapper == null)
			{
				ObjAct7APIWrapper = CreateObjAct7APIWrapper((SellazaAct7APIWrapper*)@new((uint)sizeof(SellazaAct7APIWrapper)));
			}
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				result = AccessPtrSellazaAct7FW(objPtr).Connect(new string(szDatabase), new string(szUserName), new string(szPassword));
			}
			return result;
		}

		// A time-stamped line appended to the log file; error lines ("[ERROR] ...") also reach the error log file.
		internal unsafe static void SellazaLogWrite(string sLine)
		{
			// Local time, with milliseconds, in a fixed numeric format.
			string text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + sLine + Environment.NewLine;
			if (g_tcLogPath != null && *g_tcLogPath != 0)
			{
				File.AppendAllText(new string(g_tcLogPath), text);
			}
			// Only the first character is tested, so any line starting with "[" is copied, not
			// only those from SellazaErrorLogWrite.
			if (g_tcErrorLogPath != null && *g_tcErrorLogPath != 0 && sLine.StartsWith("["))
			{
				File.AppendAllText(new string(g_tcErrorLogPath), text);
			}
		}

		/// <summary>
		/// The caller owns the buffer and must free it with DeleteArray. Null is copied as "".
		/// "abc" takes (3 + 1) * 2 = 8 bytes.
		/// </summary>
		internal unsafe static char* SystemString_To_TCharArray(string? pSource)
		{
			pSource = pSource ?? "";
			char* szDest = (char*)NewArray((uint)((pSource.Length + 1) * 2));
			SystemString_To_TCharArray(pSource, szDest, pSource.Length + 1);
			return szDest;
		}

		// The plain text of RTF: groups that hold no text (font and colour tables, pictures, \*...) are left out.
		internal static string StripRtf(string sRtf)
		{
			StringBuilder text = new StringBuilder();
			Stack<bool> skipped = new Stack<bool>();
			bool bSkip = false;
			int iSkipChars = 0;
			// Alternatives in order: control word with an optional signed number, which also takes
			// one trailing space; \'hh hex escape; control symbol; brace; line breaks; plain text
			// run.
			foreach (Match m in Regex.Matches(sRtf, @"\\([a-z]+)(-?\d+)? ?|\\'([0-9a-f]{2})|\\(.)|([{}])|[\r\n]+|[^\\{}\r\n]+", RegexOptions.IgnoreCase | RegexOptions.Singleline))
			{
				string word = m.Groups[1].Value;
				if (m.Groups[5].Success)
				{
					if (m.Value == "{")
					{
						// Each group saves the enclosing skip state so that leaving a skipped
						// group restores it. An unmatched "}" is ignored.
						skipped.Push(bSkip);
					}
					else if (skipped.Count > 0)
					{
						bSkip = skipped.Pop();
					}
				}
				else if (m.Groups[4].Value == "*" || Regex.IsMatch(word, "^(fonttbl|colortbl|stylesheet|info|pict|header|footer|listtable|listoverridetable|generator)$"))
				{
					// \* and these destination words hide the rest of the current group.
					bSkip = true;
				}
				else if (bSkip || m.Value[0] == '\r' || m.Value[0] == '\n')
				{
				}
				else if (word == "par" || word == "line")
				{
					text.Append("\r\n");
				}
				else if (word == "tab")
				{
					text.Append('\t');
				}
				else if (word == "u")
				{
					text.Append((char)(short)int.Parse(m.Groups[2].Value));
				}
				else if (m.Groups[3].Success)
				{
					text.Append(iSkipChars > 0 ? "" : ((char)Convert.ToInt32(m.Groups[3].Value, 16)).ToString());
				}
				else if (m.Groups[4].Success)
				{
					// Only \\, \{ and \} keep their character; other control symbols are dropped.
					text.Append("\\{}".Contains(m.Groups[4].Value) ? m.Groups[4].Value : "");
				}
				else if (!m.Groups[1].Success)
				{
					text.Append(m.Value.Substring(Math.Min(iSkipChars, m.Value.Length)));
				}
				iSkipChars = word == "u" ? 1 : 0;
			}
			return text.ToString().Trim();
		}

		// The plain text of HTML: tags dropped, line breaks for <br> and the ends of blocks, entities decoded.
		internal static string StripHtml(string sHtml)
		{
			// Script, style and head blocks go first, with their contents; the lazy match stops at
			// the nearest closing tag of the same name.
			string text = Regex.Replace(sHtml, @"<(script|style|head)\b.*?</\1\s*>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			// Breaks are inserted before the tags are removed, since the tag positions are lost
			// afterwards.
			text = Regex.Replace(text, @"<br\s*/?>|</(p|div|li|tr|h\d)\s*>", "\r\n", RegexOptions.IgnoreCase);
			text = Regex.Replace(text, "<[^>]*>", "");
			// Decoding comes after tag removal, so "&lt;b&gt;" stays visible as the text "<b>".
			return System.Net.WebUtility.HtmlDecode(text).Trim();
		}

		// The plain text of HTML from iStart on, as a browser shows it: runs of white space fold into one space.
		internal static string StripHtml2(string sHtml, int iStart)
		{
			// White space folds before StripHtml adds breaks, so source line breaks vanish and
			// only those from <br> and block ends remain. iStart past the end throws.
			return StripHtml(Regex.Replace(sHtml.Substring(iStart), @"\s+", " "));
		}

		internal static string GetRegistryKey(RegistryKey pRoot, string sKey, string sName)
		{
			using (RegistryKey pKey = pRoot.OpenSubKey(sKey))
			{
				// A missing key or value gives "".
				return pKey?.GetValue(sName)?.ToString() ?? "";
			}
		}
	}
#pragma warning restore IDE1006
}
