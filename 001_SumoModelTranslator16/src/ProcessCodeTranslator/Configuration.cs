/*
 * Resolves where a translation finds its input workbooks and where it writes its XML. Each search
 * root added through SetProcessCodePath, SetPlantFile or SetPaths expands into four fixed
 * subfolders, kept per folder kind in searchPaths. GetFullFileName then searches the subfolders of
 * one kind, recursively, for the file name plus the extension that kind uses. SetPlantFile should
 * run before DefaultOutputPath is read, because it sets both the instance name and the root.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ProcessCodeTranslator;
using ProcessCodeReader;
using Utl;

namespace ProcessCodeTranslator
{
	internal class Configuration
	{
		string plantInstanceName;

		internal const string ExcelExtension = ".xlsx";
		internal const string ModelExtension = ".xlsm";
		internal const string XMLExtension = ".xml";
		internal const string SystemFolder = "System files";
		internal const string ModelFolder = "Model base";
		internal const string PlantClassFolder = "Plant classes";
		internal const string ProcessUnitFolder = "Process units";
		internal const string SystemCodeFile = "systemcode";

		internal string ProcessCodePath { get; private set; }

		/// <summary>
		/// This relies on ProcessCodePath ending in a separator, which SetPlantFile ensures; e.g.
		/// plant file C:\proj\Instances\plant.xlsx gives C:\proj\plant.xml.
		/// </summary>
		internal string DefaultOutputPath { get { return ProcessCodePath + plantInstanceName + XMLExtension; } }
		internal bool NoSort { get; set; }

		readonly Dictionary<string, HashSet<string>> searchPaths = new Dictionary<string,HashSet<string>>();
		/// <summary>
		/// All four keys must exist before AddSearchPaths runs, because it indexes them directly
		/// and would otherwise throw KeyNotFoundException.
		/// </summary>
		public Configuration()
		{
			searchPaths[SystemFolder] = new HashSet<string>();
			searchPaths[PlantClassFolder] = new HashSet<string>();
			searchPaths[ModelFolder] = new HashSet<string>();
			searchPaths[ProcessUnitFolder] = new HashSet<string>();
		}

		public string GetFullFileName(string folderType, string fileName)
		{
			// zbudowac pelna sciezke
			fileName += (folderType == Configuration.ModelFolder ? Configuration.ModelExtension : Configuration.ExcelExtension);
			HashSet<string> pathes = null;
			// An unknown folderType has no entry, so it yields null, the same result as finding no
			// file in any existing directory; the first match in set enumeration order wins.
			if( searchPaths.TryGetValue(folderType, out pathes))
			{
				foreach (string path in pathes)
				{
					if (Directory.Exists(path))
					{
						string[] filesFound = Directory.GetFiles(path, fileName, SearchOption.AllDirectories);
						if (filesFound.Any())
							return filesFound[0];
					}
				}
			}

			return null;
		}

		internal void SetProcessCodePath(string path)
		{
			ProcessCodePath = path;
			AddSearchPaths(path);
		}

		internal void SetPlantFile(string plantFileName)
		{
			plantInstanceName = Path.GetFileNameWithoutExtension(plantFileName);
			// The process code root is the plant file's grandparent folder, so a file directly
			// under a drive root has none and is rejected.
			DirectoryInfo plantInstanceParentFolder = Directory.GetParent(plantFileName).Parent;
			if (plantInstanceParentFolder == null)
			{
				GUIFriendlyException pathException = new GUIFriendlyException(Messages.PathError, "@ERROR_SMT_PATHERROR", ExceptionSource.Sumo);
				pathException.Data[ExDataKey.File] = plantFileName;
				throw pathException;
			}

			SetProcessCodePath(plantInstanceParentFolder.FullName + Path.DirectorySeparatorChar);
		}

		public void SetPaths(ISet<string> searchPathEntries)
		{
			foreach (string searchPathEntry in searchPathEntries)
			{
				AddSearchPaths(searchPathEntry);
			}
		}

		/// <summary>
		/// Adding the same root twice adds nothing new, because each list is a set.
		/// </summary>
		public void AddSearchPaths(string path)
		{
			searchPaths[SystemFolder].Add(Path.Combine(path, SystemFolder));
			searchPaths[PlantClassFolder].Add(Path.Combine(path, PlantClassFolder));
			searchPaths[ModelFolder].Add(Path.Combine(path, ModelFolder));
			searchPaths[ProcessUnitFolder].Add(Path.Combine(path, ProcessUnitFolder));
		}

	}
}
