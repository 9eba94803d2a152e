/*
 * Handles a project's life cycle: it creates the data folder, opens a saved project, saves it
 * back, and tracks unsaved and unbuilt changes against the undo history. BasicProject holds the
 * paths and state. BasicProjectSerializer writes the plant XML and a hand-built project XML into
 * the data folder or the autosave folder. It then asks the packager to archive that folder into
 * the project file, either on the calling thread or asynchronously with SaveFinished relayed back;
 * BasicProject passes itself as that packager. Loading runs InitProject first, then ReadProject
 * restores the plant, layouts, settings, model options and chart tabs. The modified flags compare
 * a remembered command with the last command the undo manager executed in a given context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using IPlantSetup = Sumo.Logic.Projects.Interfaces.IPlantSetup;
using IScenarioSetup = Sumo.Logic.Projects.Interfaces.IScenarioSetup;
using IResultsData = Sumo.Logic.Projects.Interfaces.IResultsData;
using Plant = Sumo.Logic.Plants.WorkingTable;
using ProcessUnit = Sumo.Logic.Plants.ProcUnit;
using SumoFileHandler = Sumo.Support.Logging.SumoFileHandler;
using SumoProjectWriter = Sumo.Support.Conversion.ProjectXmlHelper;
using ProjectXmlHelper = Sumo.Support.Conversion.ProjectXmlHelper;
using SumoSD = Sumo.Support.DataManipulation.SumoSettings;
using Stream = System.IO.Stream;
using Thread = System.Threading.Thread;
using UnitConverter = Sumo.Support.Conversion.UnitConverter;
using UndoManager = Sumo.Support.Undomanager.UndoManager;
using ICommand = Sumo.SumoExport.ICommand;
using DummyCommand = Sumo.Support.Undomanager.DummyCommand;
using ProgressEventArgs = Sumo.Support.EventArguments.ProgressEventArgs;
using SaveEventArgs = Sumo.Support.EventArguments.SaveEventArgs;
using ModelOptionChange = Sumo.Logic.SystemCodes.Commands.ChangeModelOptionCommand;
using ModelOption = Sumo.Logic.SystemCodes.ModelOptionTable;
using BasicProjectErrorManager = Sumo.Logic.Projects.Interfaces.BasicProjectErrorManager;

namespace Sumo.Logic.Projects.V1
{
	internal class BasicProject : BasicProjectPackager, IDisposable
	{
		public string Name
		{
			get { return this._name; }
			// The assigned value is stored only after AutosaveSuffix.Replace with an empty
			// replacement, so the stored name can differ from the input.
			set { this._name = Support.DataManipulation.Constants.Loading.AutosaveSuffix.Replace(value, ""); }
		}
		/// <summary>
		/// Defaults come from the INI settings in the constructor; WriteProject saves them in the
		/// Splitters element and ReadProject restores them from it.
		/// </summary>
		public float HorizontalSplitterPercentagle { get; set; }
		public float VerticalSplitterPercentagle { get; set; }

		public string SumoFilePath
		{
			get { return this._sumoFilePath; }
			// Setting the path also resets Name to the bare file name, e.g. "dir/Plant A.sumo"
			// gives "Plant A", and an empty path gives an empty name.
			set
			{
				this._sumoFilePath = value;
				this.Name = Path.GetFileNameWithoutExtension(this._sumoFilePath);
			}
		}

		/// <summary>
		/// The autosave flag only switches the base folder and the file name stays the same, so the
		/// data folder and the autosave folder share one layout.
		/// </summary>
		public string GetSumoProjectFilePath(bool autosave)
		{
			return Path.Combine(autosave ? this.AutoSaveProjectDataPath : this.ProjectDataPath, "sumoproject.proj");
		}

		public string GetPlantFilePath(bool autosave)
		{
			return Path.Combine(autosave ? this.AutoSaveProjectDataPath : this.ProjectDataPath, "sumoproject.plant");
		}

		/// <summary>
		/// Unlike the other file paths, these two have no autosave variant and always resolve under
		/// ProjectDataPath.
		/// </summary>
		public string ModelXmlPath { get { return Path.Combine(this.ProjectDataPath, "sumoproject.xml"); } }
		public string ModelDllPath { get { return Path.Combine(this.ProjectDataPath, "sumoproject.dll"); } }

		public string GetPlantWideCodeFilePath(bool autosave = false)
		{
			return Path.Combine(autosave ? this.AutoSaveProjectDataPath : this.ProjectDataPath, "plantwide.xlsx");
		}

		public string GetSystemStatesPath(bool autosave = false)
		{
			return Path.Combine(autosave ? this.AutoSaveProjectDataPath : this.ProjectDataPath, "systemstate.xml");
		}

		public IScenarioSetup CurrentScenario { get; set; }

		public IPlantSetup PlantSetup
		{
			get { return this._plantsetup; }
			set { this._plantsetup = value; }
		}

		public BasicEnvironment Environment { 
			get { return this._env; }
		}
		public string SystemCodeMD5Check { get; set; }

		/// <summary>
		/// The project counts as modified when the last command executed in the project-modifying
		/// undo context is a different object from the one remembered at the last save.
		/// </summary>
		public bool IsProjectModified
		{
			get
			{
				ICommand last = UndoManager.Instance.GetLastExecutedInContext(Support.DataManipulation.Constants.UndoManager.ProjectModifyingCommand);

				Support.Logging.SumoLogger.LogDebug(Support.Logging.LogCategory.GUI_OPERATION, String.Format("Last saved: {0}\nLast executed: {1}", this._lastsaved == null ? "(null)" : this._lastsaved.Message(), last == null ? "(null)" : last.Message()));

				if (this._lastsaved != last)
				{
					Support.Logging.SumoLogger.LogDebug(Support.Logging.LogCategory.GUI_OPERATION, "Save required");
					return true;
				}

				return false;
			}
			// Setting true stores the private dummy command, so the getter reports a mismatch
			// while the undo manager's last command differs from it. Setting false snapshots the
			// current last command as the saved state.
			set
			{
				if (value)
					this._lastsaved = this._dummy;
				else
					this._lastsaved = UndoManager.Instance.GetLastExecutedInContext(Support.DataManipulation.Constants.UndoManager.ProjectModifyingCommand);
			}
		}

		/// <summary>
		/// Same scheme as IsProjectModified, but for the plant-modifying context. WriteProject
		/// stores this flag as NeedsRebuild and ReadProject restores it, so the need to rebuild
		/// survives a save and load.
		/// </summary>
		public bool IsPlantModified
		{
			get
			{
				return this._lastbuilt != UndoManager.Instance.GetLastExecutedInContext(Support.DataManipulation.Constants.UndoManager.PlantModifyingCommand);
			}
			set
			{
				if (value)
					this._lastbuilt = this._dummy;
				else
					this._lastbuilt = UndoManager.Instance.GetLastExecutedInContext(Support.DataManipulation.Constants.UndoManager.PlantModifyingCommand);
			}
		}
		
		public string ProjectDataPath { get; set; }
		protected string _sumoFilePath;

		public BasicProjectErrorManager ErrorManager { get; protected set; }
		protected List<BasicProjectFile> _listOfFiles;
		private string _name = "";
		public string Version { get; protected set; }
		public Engine.ProtoEngine Engine
		{
			get
			{
				return this._env.Engine;
			}
		}
		protected BasicEnvironment _env;
		protected SumoExport.ICommand _lastsaved;
		protected SumoExport.ICommand _lastbuilt;
		/// <summary>
		/// Sentinel that the modified setters store to force a modified reading.
		/// </summary>
		protected ICommand _dummy = new DummyCommand();
		/// <summary>
		/// Held during a save so the asynchronous completion handler can detach from it. It is
		/// cleared once the save succeeds or will not be retried.
		/// </summary>
		protected BasicProjectSerializer _saver;
		public string PlantwideMD5 { get; set; }
		public ProjectProtection ProjectProtection { get; set; }
		public string AutoSaveProjectDataPath { get; set; }
		public string AutoSaveFilePath { get; set; }


		#region Events


		public event EventHandler PlantModified;

		/// <summary>
		/// Open and ReadProject call this with progress values rising from 44 to 48 during a load.
		/// </summary>
		public void Ev_LoadingEvent(string msg, int progress)
		{
			if (this.LoadingEvent != null)
			{
				this.LoadingEvent(this, new ProgressEventArgs(msg, progress));
			}
		}

		public event System.EventHandler<Sumo.Support.EventArguments.ProgressEventArgs> LoadingEvent;
		public event EventHandler<Sumo.Support.EventArguments.SaveEventArgs> SaveFinished;

		#endregion

		/// <summary>
		/// _lastsaved starts null, so a new project reads as unmodified while the undo manager
		/// reports no project-modifying command. env may be null; InitProject then builds a
		/// standalone plant.
		/// </summary>
		public BasicProject(BasicEnvironment env)
		{
			this.Version = "1";
			this.HorizontalSplitterPercentagle = Support.Initialization.INIManager.Instance.GetFloat("Default_HSplitter");
			this.VerticalSplitterPercentagle = Support.Initialization.INIManager.Instance.GetFloat("Default_VSplitter");
			this._lastsaved = null;
			this._env = env;
		}

		private IPlantSetup _plantsetup;
		
		public void OnPlantModified()
		{
			if (this.PlantModified != null)
				this.PlantModified(this, EventArgs.Empty);
		}

		/// <summary>
		/// SumoFilePath is cleared before Name is set because the path setter overwrites Name. The
		/// plant is initialised before the data folder is prepared.
		/// </summary>
		public virtual bool Create(string name, string projectDataPath, BasicProjectErrorManager errorManager)
		{
			this.SumoFilePath = string.Empty;

			this.Name = name;
			this.ErrorManager = errorManager;

			this.InitProject();
			// A null or empty path falls back to a freshly generated data directory.
			if (string.IsNullOrEmpty(projectDataPath))
				projectDataPath = Support.Initialization.GlobalSumo.GenerateProjectDataDirectory();
            this.ProjectDataPath = projectDataPath;
			
			// Any existing contents of the folder are deleted before it is created; a creation
			// failure surfaces as ApplicationException.
			this.CreateFolderStructure(this);
			
			return true;
		}
		/// <summary>
		/// Reuses the environment's WorkingTable as the plant when an environment exists, otherwise
		/// a Plant with no owner; either way NewDocument resets it for this project. PlantSetup,
		/// protection and scenario are all replaced, so earlier state is discarded.
		/// </summary>
		protected virtual void InitProject()
		{
			this.PlantSetup = new BasicPlantSetup();
			this.ProjectProtection = new ProjectProtection();
			if (this._env == null)
				this.PlantSetup.Plant = new Plant(null);
			else
				this.PlantSetup.Plant = this._env.WorkingTable;
			this.PlantSetup.Plant.NewDocument(this);
			this.CurrentScenario = new BasicScenarioSetup();
		}

		public virtual bool Exists(string projectFilePath)
		{
			if (projectFilePath == null || projectFilePath == string.Empty)
				return false;
			return SumoFileHandler.Exists(projectFilePath);
		}

		/// <summary>
		/// Returns false without changing any state for a null, empty or nonexistent path.
		/// ReadProject returns true or throws, so load errors reach the caller as exceptions rather
		/// than as false.
		/// </summary>
		public virtual bool Open(string projectFilePath, BasicEnvironment env, BasicProjectErrorManager errorManager)
		{
			if (projectFilePath == null || projectFilePath == string.Empty)
				return false;
			if (!this.Exists(projectFilePath))
				return false;

			this._env = env;

			this.Name = Path.GetFileNameWithoutExtension(projectFilePath);
			// The path setter sets Name again, from the same file name.
			this.SumoFilePath = projectFilePath;

			this.ErrorManager = errorManager;

			this.Ev_LoadingEvent("Initializing project", 44);
			this.InitProject();

			// Load project
			if (!this.OpenWithLoader(projectFilePath, this._env))
				return false;

			return true;
		}
		/// <summary>
		/// Virtual so derived projects can substitute another serializer; the base version passes
		/// this project as the packager.
		/// </summary>
		protected virtual bool OpenWithLoader(string projectFilePath, BasicEnvironment env)
		{
			if (!new BasicProjectSerializer(this, env).Load(this))
				return false;
			return true;
		}


		private string GetDataPath(bool autosave)
		{
			if (!autosave)
				return this.ProjectDataPath;
			return this.AutoSaveProjectDataPath;
		}

		/// <summary>
		/// Saves the engine's system state, and for every save type except Email also a plant
		/// image, before serializing. On the calling thread the result is final, and SaveFinished
		/// is raised here.
		/// </summary>
		public virtual bool Save(BasicEnvironment env, SaveType savetype, bool onSameThread, bool autosave)
		{
			env.Engine.SaveSystemState(this.GetSystemStatesPath(autosave));

			if (savetype != SaveType.Email)
				Sumo.Logic.Projects.ReportProject.ExportPlantImage(this, Path.Combine(GetDataPath(autosave), "plant.png"), false, 300, false);

			this._saver = new BasicProjectSerializer(this, env);

			// Only asynchronous saves subscribe; a synchronous save reports through the block
			// below instead.
			if (!onSameThread)
				this._saver.SaveFinished += new EventHandler<SaveEventArgs>(this._saver_SaveFinished);

			// For asynchronous saves this is always true; the real outcome arrives later through
			// _saver_SaveFinished.
			var result = this._saver.Save(this, savetype, onSameThread, autosave);

			if (onSameThread)
			{
				this._saver = null;
				if (this.SaveFinished != null)
					this.SaveFinished(this, new SaveEventArgs(result));
			}

			return result;
		}

		/// <summary>
		/// Relays every completion, including failed attempts that will be retried. The handler and
		/// the serializer stay attached while a retry is pending. A new delegate instance still
		/// detaches, because delegates compare by target and method.
		/// </summary>
		void _saver_SaveFinished(object sender, SaveEventArgs e)
		{
			if (this.SaveFinished != null)
				this.SaveFinished(this, e);

			if (e.Succeed || !e.Retry)
			{
				this._saver.SaveFinished -= new EventHandler<SaveEventArgs>(this._saver_SaveFinished);
				this._saver = null;
			}
		}

		/// <summary>
		/// Closing deletes only the data folder; the archived project file is not touched.
		/// </summary>
		public virtual void Close()
		{
			ClearFolder(this.ProjectDataPath);
		}
		public virtual void Clear()
		{
		}

		public virtual void CreateFolderStructure(BasicProject project)
		{
			// Create folder structure for a new project.
			if (Directory.Exists(project.ProjectDataPath))
				// Delete appTemp directory to ensure no unrelated files are present
				ClearFolder(project.ProjectDataPath);

			// try to create the folder tree. In case of failure, throw an exception.
			try
			{
				// CreateDirectory also creates any missing parent folders.
				Directory.CreateDirectory(project.ProjectDataPath);
			}
			catch (Exception e)
			{
				throw new ApplicationException(
					string.Format(
						"Unable to create project structure in '{0}' for project '{1}'.",
						project.ProjectDataPath, project.Name
					), e
				);
			}
		}


		public virtual void SetProjectDataPath(string projectDataPath)
		{
			this.ProjectDataPath = projectDataPath;
		}

		/// <summary>
		/// A null, empty or missing source is ignored without any message. The MD5 is computed from
		/// the source after the copy; on any failure it is set to empty, and WriteProject saves
		/// that value as PlantwideMD5.
		/// </summary>
		public virtual void SetPlantWideCodeFile(string filePath)
		{
			if (string.IsNullOrEmpty(filePath) || !SumoFileHandler.Exists(filePath))
				return;

			try
			{
				SumoFileHandler.Copy(filePath, this.GetPlantWideCodeFilePath(false), true);
				this.PlantwideMD5 = Support.Conversion.DConv.MD5ofFile(filePath);
			}
			catch (Exception e)
			{
				Support.Logging.SumoLogger.LogError(Support.Logging.LogCategory.PROJECT, "Error while copying plant wide code file from: " + filePath + " to " + this.GetPlantWideCodeFilePath(false) + ". Reason: " + e.Message);
				Support.Logging.SumoLogger.LogException(e);
				this.PlantwideMD5 = "";
			}
		}

		/// <summary>
		/// Makes up to three delete attempts 100 ms apart and never throws; a missing folder
		/// returns at once. Trace of three failures: the count goes to 1, 2 and then 3, with a
		/// sleep after each, and the loop then ends. The process-wide current directory is changed
		/// as a side effect.
		/// </summary>
		public static void ClearFolder(string path)
		{
            int sleepcount = 0;

            //make sure we return to the Sumo's installation folder before deleting any directories
            Directory.SetCurrentDirectory(Application.StartupPath);
            
            // Delete appTemp directory. Needed sometimes for the operation to succeed.
			while (sleepcount < 3)
			{
				try
				{
					if (!Directory.Exists(path))
						return;
					SumoFileHandler.DeleteDirectory(path, true);
					// Any value of 3 or more ends the loop; 999 marks success.
					sleepcount = 999;
				}
				catch (Exception ex)
				{
                    Support.Logging.SumoLogger.LogException(ex);
					sleepcount++;

					if (sleepcount < 3)
                        Support.Logging.SumoLogger.LogDebug(Support.Logging.LogCategory.PROJECT, "Close project failed. Retry (" + sleepcount.ToString() + ") in 0.1 sec");
					else
                        Support.Logging.SumoLogger.LogDebug(Support.Logging.LogCategory.PROJECT, "Close project failed. No more retries");

					// The sleep also runs after the last failed attempt, just before the loop
					// exits.
					Thread.Sleep(100);
				}
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			this.Dispose(true);

			GC.SuppressFinalize(this);
		}

		private bool _disposed;

		/// <summary>
		/// The _disposed check makes repeat calls do nothing. Only disposing with true deletes the
		/// data folder.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!this._disposed)
			{
				if (disposing)
				{
					ClearFolder(this.ProjectDataPath);
				}
				// There are no unmanaged resources to release, but
				// if we add them, they need to be released here.
			}
			this._disposed = true;
		}

		#endregion
	}

	
	/// <summary>
	/// Writes and reads the project files in a data folder and hands archiving to the packager.
	/// _env supplies the GUI panels whose layouts are saved and restored.
	/// </summary>
	internal class BasicProjectSerializer
	{
		protected BasicProjectPackager _packager;
		protected BasicEnvironment _env;
        public event EventHandler<SaveEventArgs> SaveFinished;
			

		public BasicProjectSerializer(BasicProjectPackager packager, BasicEnvironment environment)
		{
			this._packager = packager;
			this._env = environment;
		}

		/// <summary>
		/// Writes the plant XML, skipped when there is no plant, and the project XML into the
		/// chosen folder, then archives that folder into the matching file. The return value is
		/// always true when asynchronous; when synchronous it is whether the packager reports
		/// Succeeded.
		/// </summary>
		public virtual bool Save(BasicProject project, SaveType savetype, bool onSameThread, bool autosave)
		{
            if(project.PlantSetup.Plant != null)
			   project.PlantSetup.Plant.SavePlantXML(project.GetPlantFilePath(autosave), autosave ? project.AutoSaveProjectDataPath : project.ProjectDataPath);
			WriteProject(project, project.GetSumoProjectFilePath(autosave));

			// The handler is attached before CreateArchive is called, so it is in place when the
			// archive finishes.
			if (!onSameThread)
				this._packager.CreateArchiveFinished += new EventHandler<SaveEventArgs>(_packager_CreateArchiveFinished);

			if (autosave)
				this._packager.CreateArchive(project.AutoSaveProjectDataPath, project.AutoSaveFilePath, savetype, onSameThread);
			else
				this._packager.CreateArchive(project.ProjectDataPath, project.SumoFilePath, savetype, onSameThread);

			

			return !onSameThread || this._packager.PackageStatus == PackageStatus.Succeeded;
		}

		void _packager_CreateArchiveFinished(object sender, SaveEventArgs e)
		{
			if (this.SaveFinished != null)
				this.SaveFinished(this, e);

			// Same retry rule as the project's handler: the subscription stays while a failed save
			// will be retried.
			if (e.Succeed || !e.Retry)
			{
				this._packager.CreateArchiveFinished -= new EventHandler<SaveEventArgs>(_packager_CreateArchiveFinished);
			}
		}

		public virtual bool Load(BasicProject project)
		{
			return ReadProject(project);
		}

		/// <summary>
		/// Builds the XML by hand in this order: root attributes, protection status, ResultsData
		/// with its outputs, Layout with the panel states and Splitters, then one ModelOptions
		/// element per option table. A failure to open the file becomes an IOException naming it.
		/// </summary>
		protected virtual void WriteProject(BasicProject project, string fileName)
		{
			// Create a writer and open the file 
			System.IO.StreamWriter sw = null;
			try
			{
				sw = new System.IO.StreamWriter(fileName);
			}
			catch (Exception)
			{
				throw new IOException(string.Format("Unable to write file '{0}'.", fileName));
			}

			IResultsData resdata = project.CurrentScenario.ResultsData;

			Support.DataManipulation.IStringBuilder output = new Support.DataManipulation.FileBuilder(sw);

			// Open XML root element
			output.Append("<SumoProject");
			SumoProjectWriter.AddXmlParam(output, "Version", project.Version);
			// Stores IsPlantModified so ReadProject can restore the rebuild state.
			SumoProjectWriter.AddXmlParam(output, "NeedsRebuild", project.IsPlantModified.ToString());
			SumoProjectWriter.AddXmlParam(output, "UnitSystem", UnitConverter.MasterInstance.CurrentUnitSystem);
			SumoProjectWriter.AddXmlParam(output, "ShowPipeNames", SumoSD.WorkingTableSettings.ShowPipeNames.ToString());
			SumoProjectWriter.AddXmlParam(output, "ShowUnitNames", SumoSD.WorkingTableSettings.ShowProcUnitNames.ToString());
			// ReadProject compares against this same literal and adds a warning when the stored
			// value is missing or different.
			SumoProjectWriter.AddXmlParam(output, "SumoVersion", "16-build143");
			SumoProjectWriter.AddXmlParam(output, "PlantwideMD5", project.PlantwideMD5);
			SumoProjectWriter.AddXmlParam(output, "LabelVisible", SumoSD.WorkingTableSettings.UnitLabelVisible.ToString());
			SumoProjectWriter.AddXmlParam(output, "md5check", project.SystemCodeMD5Check);

			output.Append(">\n");

			// ReadProject hands each SumoProject/status element back to ProjectProtection.FromXml.
			project.ProjectProtection.ObjectXml(project.PlantSetup.Plant, output, "  ");

			// Save ResultsData
			output.Append("<ResultsData");
			SumoProjectWriter.AddXmlParam(output, "StopTime", resdata.StopTime);
			SumoProjectWriter.AddXmlParam(output, "DataComm", resdata.DataComm);			
			output.Append(">\n");
			foreach (var o in resdata.Outputs)
				o.ObjectXML(output, "");
			output.Append("</ResultsData>\n");

            output.Append("<Layout>\n");
			_env.PlantSetup.ObjectXML(output, "");
			_env.ModelSetup.ObjectXML(output, "");
			_env.PlantWide.ObjectXML(output, "");
			_env.InputSetup.ObjectXML(output, "");
			_env.OutputSetup.ObjectXML(output, "");
            _env.Simulate.ObjectXML(output, "");
			_env.DrawingBoard.ObjectXML(output, "");
			// The note is saved through the project, not into this output stream.
			_env.NoteForm.SaveNote(project);

			// Save Layout & Splitter options
			output.Append("<Splitters");
			SumoProjectWriter.AddXmlParam(output, "HorizontalPerc", Support.Conversion.SumoConverter.ToString(project.HorizontalSplitterPercentagle));
			SumoProjectWriter.AddXmlParam(output, "VerticalPerc", Support.Conversion.SumoConverter.ToString(project.VerticalSplitterPercentagle));
			output.Append("/>\n");
            output.Append("</Layout>\n");

			foreach (ModelOption table in _env.SystemCode.ModelOptions.List)
			{
				output.Append("<ModelOptions ");
				SumoProjectWriter.AddXmlParam(output, "name", table.Name);
				// A table with no selection is written as the literal "null", and ReadProject
				// skips that value.
				SumoProjectWriter.AddXmlParam(output, "value", (table.Selected == null) ? "null" : table.Selected.Symbol);
				output.Append("/>\n");
			}

			// Close XML root element
			output.Append("</SumoProject>\n");

			// Close stream writer
			sw.Close();
		}
		
		/// <summary>
		/// Returns true or logs and rethrows; it never returns false. The plant XML is loaded
		/// first, after NewDocument resets the plant. Then come the root attributes, protection,
		/// unit system, note, panels, model options, the plant-wide panel and the charts. Some
		/// panel loads are run through Invoke on their control's thread.
		/// </summary>
		protected virtual bool ReadProject(BasicProject project)
		{
			try
			{

				project.PlantSetup.Plant = this._env.WorkingTable;

				project.Ev_LoadingEvent("Loading Plant", 45);
				project.PlantSetup.Plant.NewDocument(project);
				project.PlantSetup.Plant.LoadPlantXML(project.GetPlantFilePath(false), project.ProjectDataPath);

				project.Ev_LoadingEvent("Loading Layouts", 46);
				// Open project file
				StreamReader layout = new StreamReader(project.GetSumoProjectFilePath(false));
				string layoutstr = layout.ReadToEnd();
				layout.Close();

				XmlDocument dcmnt = new XmlDocument();
				// With no resolver, external DTDs or entities referenced by the file are not
				// fetched.
				dcmnt.XmlResolver = null;
				dcmnt.LoadXml(layoutstr);

				// ChildNodes[0] is taken to be the SumoProject root, which holds for files from
				// WriteProject because it writes no XML declaration. A missing NeedsRebuild
				// defaults to true and so forces a rebuild.
				project.IsPlantModified = ProjectXmlHelper.ReadParamBool(dcmnt.ChildNodes[0], "NeedsRebuild", true);
				SumoSD.WorkingTableSettings.ShowPipeNames = ProjectXmlHelper.ReadParamBool(dcmnt.ChildNodes[0], "ShowPipeNames", false);
				SumoSD.WorkingTableSettings.ShowProcUnitNames = ProjectXmlHelper.ReadParamBool(dcmnt.ChildNodes[0], "ShowUnitNames", false);

				// check SUMO version against autosave version, show warning
				string versioncode = ProjectXmlHelper.ReadParamString(dcmnt.ChildNodes[0], "SumoVersion", "");
				project.PlantwideMD5 = ProjectXmlHelper.ReadParamString(dcmnt.ChildNodes[0], "PlantwideMD5", "");

				// One LabelVisible value sets both unit and pipe label visibility.
				SumoSD.WorkingTableSettings.UnitLabelVisible =
					SumoSD.WorkingTableSettings.PipeLabelVisible =
						ProjectXmlHelper.ReadParamBool(dcmnt.ChildNodes[0], "LabelVisible", true);

				// A missing version and a different version add different warnings, and loading
				// continues in both cases.
				if (versioncode != "16-build143")
				{
					if (string.IsNullOrEmpty(versioncode))
						project.ErrorManager.AddError(BasicErrorTypes.Main, Support.Conversion.LanguageSupport.Instance().Translate("@PROJECTISSUES_SUMOVERSION_NONE"),
							Support.Conversion.LanguageSupport.Instance().Translate("@PROJECTISSUES_SUMOVERSION_SUGGESTION"), 100);
					else
						project.ErrorManager.AddError(BasicErrorTypes.Main, Support.Conversion.LanguageSupport.Instance().Translate("@PROJECTISSUES_SUMOVERSION_OTHER", versioncode),
							Support.Conversion.LanguageSupport.Instance().Translate("@PROJECTISSUES_SUMOVERSION_SUGGESTION"), 100);
				}

				// Reset first so protection from a previously loaded project does not carry over.
				project.ProjectProtection.Reset();
				foreach (XmlNode status in dcmnt.SelectNodes("SumoProject/status"))
				{
					project.ProjectProtection.FromXml(status);
				}

				// Read Measurement System
				string measurementSystem = ProjectXmlHelper.ReadParamString(dcmnt.ChildNodes[0], "UnitSystem", string.Empty);
				// An unknown or missing unit system name leaves the current unit system unchanged.
				if (UnitConverter.MasterInstance.UnitSystems.Contains(measurementSystem))
					UnitConverter.MasterInstance.CurrentUnitSystem = measurementSystem;
				project.SystemCodeMD5Check = ProjectXmlHelper.ReadParamString(dcmnt.ChildNodes[0], "md5check", "");

				_env.NoteForm.LoadNote(project);

				XmlNode n;

				
				// The DrawingBoard element is loaded into PlantSetup; DrawingBoard itself reads
				// basicdrawingboard further down. Invoke is called unconditionally and blocks
				// until the UI thread has run the load.
				XmlNode drawingBoardNode = dcmnt.SelectSingleNode("SumoProject/Layout/DrawingBoard");
				if (drawingBoardNode != null)
				{
                    _env.PlantSetup.Invoke(new MethodInvoker(() =>
                        {
                            _env.PlantSetup.FromXML(drawingBoardNode);
                        }
                    ));
					
				}

				n = dcmnt.SelectSingleNode("SumoProject/Layout/ModelSetup");
				if (n != null)
				{
					System.Diagnostics.Debug.Assert(this._env.ModelSetup != null);
					this._env.ModelSetup.FromXML(n);
				}

				n = dcmnt.SelectSingleNode("SumoProject/Layout/InputSetup");
				if (n != null)
				{
					this._env.InputSetup.FromXML(n);
				}

				n = dcmnt.SelectSingleNode("SumoProject/Layout/OutputSetup");
				if (n != null)
				{
					this._env.OutputSetup.FromXML(n);
				}

				n = dcmnt.SelectSingleNode("SumoProject/Layout/Simulate");
				if (n != null)
				{
                    this._env.Simulate.FromXML(n);
				}

				n = dcmnt.SelectSingleNode("SumoProject/Layout/basicdrawingboard");
				if (n != null)
				{
					this._env.DrawingBoard.FromXML(n);
				}

				// Set Splitter options
				n = dcmnt.SelectSingleNode("SumoProject/Layout/Splitters");
				if (n != null)
				{
					// Both attributes are read without checks, so a Splitters element missing
					// either one throws and ends the load through the outer catch.
					project.HorizontalSplitterPercentagle = (float)Support.Conversion.SumoConverter.ToDouble(n.Attributes["HorizontalPerc"].Value);
					project.VerticalSplitterPercentagle = (float)Support.Conversion.SumoConverter.ToDouble(n.Attributes["VerticalPerc"].Value);
				}

				// Read Model Options
				project.Ev_LoadingEvent("Loading Model Options", 47);
					
				foreach (XmlNode n2 in dcmnt.SelectNodes("SumoProject/ModelOptions"))
				{
					// Options saved as "null" are skipped. Each remaining option is applied as a
					// command through the undo manager, and any exception during lookup or
					// execution becomes an error entry while the remaining options still load.
					if (n2.Attributes["value"].Value != null && n2.Attributes["value"].Value != "null")
					{
						string name = ProjectXmlHelper.ReadParamString(n2, "name", "(null)");

						try
						{
                            Sumo.Support.Undomanager.UndoManager.Instance.Execute(new ModelOptionChange(project, 
                                this._env.SystemCode.ModelOptions.Tables[name], 
                                this._env.SystemCode.ModelOptions.Tables[name].Table[n2.Attributes["value"].Value]));
						}
						catch (Exception)
						{
							project.ErrorManager.AddError(BasicErrorTypes.Error,
								Support.Conversion.LanguageSupport.Instance().Translate("@PROJECTISSUES_PARAMETERTABLE_MODELOPTIONPROBLEM", name),
								Support.Conversion.LanguageSupport.Instance().Translate("@PROJECTISSUES_PARAMETERTABLE_MODELOPTIONPROBLEM_SUGGESTION"), 110);
						}
					}
				}

				project.Ev_LoadingEvent("Loading Charts", 48);

				XmlNode plantWideNode = dcmnt.SelectSingleNode("SumoProject/Layout/PlantWide");
				if (plantWideNode != null)
				{
					// Marshalled to the panel's thread only when the call comes from another
					// thread.
					if (this._env.PlantWide.InvokeRequired)
					{
						this._env.PlantWide.Invoke(new MethodInvoker(() =>
						{
							this._env.PlantWide.FromXML(plantWideNode);
						}));
					}
					else
					{
						this._env.PlantWide.FromXML(plantWideNode);
					}
				}

				// Chart tabs are built on OutputSetup's thread when loading runs elsewhere.
				if (this._env.OutputSetup.InvokeRequired)
				{
					this._env.OutputSetup.Invoke(new MethodInvoker(() =>
					{
						this.LoadCharts(dcmnt, project);
					}));
				}
				else
				{
					this.LoadCharts(dcmnt, project);
				}
				
				return true;
			}
			catch (Exception e)
			{
                Support.Logging.SumoLogger.LogException(e);
				throw;
			}
		}

		/// <summary>
		/// Adds one output per saved tab element, grouped by type in a fixed order: tables, time,
		/// XY, bar, pie, Sankey. The restored order therefore follows type, not the order in the
		/// file. Time and XY tabs are rescaled to the stop time when it is positive.
		/// </summary>
		private void LoadCharts(XmlDocument dcmnt, BasicProject project)
		{
			foreach (XmlNode n in dcmnt.SelectNodes("SumoProject/ResultsData/tabletab"))
			{
                var ttab = new GUI.Charts.Tables.TableTab(project.PlantSetup.Plant, this._env.Engine);
				ttab.FromXML(n);
				project.CurrentScenario.ResultsData.Outputs.Add(ttab);
			}

			foreach (XmlNode n in dcmnt.SelectNodes("SumoProject/ResultsData/timecharttab"))
			{
				GUI.Charts.Timecharts.TimeChartTab ctab = new GUI.Charts.Timecharts.TimeChartTab(project, 10);
				ctab.FromXML(n);
				if (this._env.Simulate.StopTimeInDays > 0)
				{
					ctab.Scale(this._env.Simulate.StopTimeInDays);
				}
				project.CurrentScenario.ResultsData.Outputs.Add(ctab);
			}

			foreach (XmlNode n in dcmnt.SelectNodes("SumoProject/ResultsData/xycharttab"))
			{
				GUI.Charts.Timecharts.XYChartTab ctab = new GUI.Charts.Timecharts.XYChartTab(project, 10);
				ctab.FromXML(n);
				if (this._env.Simulate.StopTimeInDays > 0)
				{
					ctab.Scale(this._env.Simulate.StopTimeInDays);
				}
				project.CurrentScenario.ResultsData.Outputs.Add(ctab);
			}

			foreach (XmlNode n in dcmnt.SelectNodes("SumoProject/ResultsData/barcharttab"))
			{
				GUI.Charts.Barcharts.BarChartTab bctab = new GUI.Charts.Barcharts.BarChartTab(project.PlantSetup.Plant, this._env.Engine);
				bctab.FromXML(n);
				project.CurrentScenario.ResultsData.Outputs.Add(bctab);
			}

			foreach (XmlNode n in dcmnt.SelectNodes("SumoProject/ResultsData/piecharttab"))
			{
				GUI.Charts.Piecharts.PieChartTab pctab = new GUI.Charts.Piecharts.PieChartTab(project);
				pctab.FromXML(n);
				project.CurrentScenario.ResultsData.Outputs.Add(pctab);
			}

			foreach (XmlNode n in dcmnt.SelectNodes("SumoProject/ResultsData/sankeytab"))
			{
				GUI.Charts.SankeyCharts.SankeyTab sktab = new GUI.Charts.SankeyCharts.SankeyTab(project);
				sktab.FromXML(n);
				project.CurrentScenario.ResultsData.Outputs.Add(sktab);
			}
		}
	}

}
