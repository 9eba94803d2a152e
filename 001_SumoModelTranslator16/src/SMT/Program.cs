/*
 * Command-line entry point that parses options and translates the plant instance using any extra
 * semicolon-separated search roots. It writes the result as XML and returns 0 on success, 1
 * otherwise. Main runs TryTranslate, which logs errors instead of letting them escape and logs the
 * elapsed milliseconds once a translation attempt ends.
 */
using System;
using System.Collections.Generic;
using System.Runtime;
using Utl;
using System.Diagnostics;

namespace SMT
{
	class Program
	{
		private const int TranslationSuccess = 0;
		private const int TranslationFailure = 1;
		private static bool Translated;

		static internal int Main(string[] args)
		{
			Translated = false;

			if (false == Translated)
				return TryTranslate();

			return TranslationSuccess;
		}

		[System.Diagnostics.ConditionalAttribute("DEBUG")]
		static void Translate()
		{
			Translated = true;

			using (SmtLogger log = new SmtLogger())
			{
				Stopwatch sw = new Stopwatch();
				sw.Start();

				try
				{
					SmtCommandLine options = new SmtCommandLine(log);
					if (false == options.Parse())
						// Help asked
						return;

					HashSet<string> additionalProcessCodePath = new HashSet<string>(options.AdditionalProcessCodePath.Split(';'));

					ProcessCodeTranslator.ITranslateProcessCode trr = ProcessCodeTranslator.Translator.CreateFromExe(options.InstanceFile, additionalProcessCodePath, log, options.NoSort);
					trr.SerializeToXml(options.OutputFile);
				}
				catch (GUIFriendlyException ge)
				{
					throw new GUIFriendlyException(ge.Message + ge.DataToString(), "", ExceptionSource.ProcessCode);
				}

				string durationMessage = string.Format("duration: {0}", sw.ElapsedMilliseconds);
				log.LogInfo("PCT", durationMessage);
			}
		}

		/// <summary>
		/// The result starts as failure, so both a help request (Parse returning false) and any
		/// caught exception yield 1. Only a completed SerializeToXml sets 0, and the help path
		/// returns before the duration is logged.
		/// </summary>
		static int TryTranslate()
		{
			using (SmtLogger log = new SmtLogger())
			{
				Stopwatch sw = new Stopwatch();
				sw.Start();
				int translationResult = TranslationFailure;
				try
				{
					SmtCommandLine options = new SmtCommandLine(log);
					if (false == options.Parse())
						// Help asked
						return translationResult;

					// Splitting e.g. "a;b;a" gives the set {a, b}, so repeated roots collapse
					// before they reach the translator.
					HashSet<string> additionalProcessCodePath = new HashSet<string>(options.AdditionalProcessCodePath.Split(';'));

					ProcessCodeTranslator.ITranslateProcessCode trr = ProcessCodeTranslator.Translator.CreateFromExe(options.InstanceFile, additionalProcessCodePath, log, options.NoSort);
					trr.SerializeToXml(options.OutputFile);
					translationResult = TranslationSuccess;
				}
				catch (GUIFriendlyException ge)
				{
					// A GUIFriendlyException carries extra context in Data, such as the file that
					// Configuration.SetPlantFile records; DataToString appends it so the log shows
					// it.
					log.LogError("PCT", ge.Message + ge.DataToString());
				}
				catch (Exception e)
				{
					// Any other exception is logged by message only, and the method still returns
					// failure instead of crashing the process.
					log.LogError("PCT", e.Message);
				}

				string durationMessage = string.Format("duration: {0}", sw.ElapsedMilliseconds);
				log.LogInfo("PCT", durationMessage);
				return translationResult;
			}

		}


	}
}
