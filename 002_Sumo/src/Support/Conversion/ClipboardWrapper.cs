/*
 * Wraps WinForms clipboard calls so clipboard exceptions never reach callers. Writes are retried,
 * and a translated error box is shown after repeated failure; reads fall back to an empty string
 * or false.
 */
using System;
using System.Windows.Forms;
using Sumo.Support.Logging;

namespace Sumo.Support.Conversion
{
	/// <summary>
	/// Copypasted from an example. Necessary
	/// </summary>
	static class ClipboardWrapper
	{
		/// <summary>
		/// Retries at once with no delay. The loop ends on the first success, or on the eleventh
		/// failure, when tryCount reaches 11 and the error box is shown a single time.
		/// </summary>
		public static void SetText(string text)
		{
			int tryCount = 0;
			bool exit = false;
			while (!exit)
			{
				try
				{
					Clipboard.SetText(text);
					exit = true;
				}
				catch (Exception)
				{
					++tryCount;
					if (tryCount > 10)
					{
						exit = true;
						SumoMessageBox.Show(LanguageSupport.Instance().Translate("@ERROR_CLIPBOARD"), LanguageSupport.Instance().Translate("@ERROR_GUI_TITLE"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
		}

		public static string GetText()
		{
			int tryCount = 0;
			try
			{
				return Clipboard.GetText();
			}
			catch (Exception)
			{
				++tryCount;
				if (tryCount > 10)
				{
					SumoMessageBox.Show(LanguageSupport.Instance().Translate("@ERROR_CLIPBOARD"), LanguageSupport.Instance().Translate("@ERROR_GUI_TITLE"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				// Any clipboard exception yields an empty string, so callers cannot tell a failed
				// read from an empty clipboard.
				return "";
			}
		}

		public static bool ContainsText()
		{
			int tryCount = 0;
			try
			{
				return Clipboard.ContainsText();
			}
			catch (Exception)
			{
				++tryCount;
				if (tryCount > 10)
				{
					SumoMessageBox.Show(LanguageSupport.Instance().Translate("@ERROR_CLIPBOARD"), LanguageSupport.Instance().Translate("@ERROR_GUI_TITLE"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				return false;
			}
		}
	}
}
