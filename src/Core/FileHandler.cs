using Tekla.Structures.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

///<summary>
/// File Handling Class
///</summary>
namespace DrawTools.Core
{
	/// <summary>
	/// Class <c>FileHandler</c> a singleton class for writing files and locating
	/// files in the model and environment settings folders.
	/// </summary>
	public class FileHandler
	{
		private static FileHandler instance;

		/// <summary>
		/// Created on the first call and shared afterwards.
		/// </summary>
		public static FileHandler GetInstance()
		{
			if (instance == null)
			{
				instance = new FileHandler();
			}
			return instance;
		}

		public void WriteStringToFile(string fileName, StringWriter stream)
		{
			try
			{
				StreamWriter streamWriter = new StreamWriter(fileName);
				// Write(object) writes stream.ToString(), so the whole buffered text goes to the
				// file and replaces any earlier content. Failures are logged, not thrown.
				streamWriter.Write(stream);
				streamWriter.Close();
			}catch(Exception e)
			{
				Logger.GetInstance().AddException(e.Message, LogItemInformationType.NOTHING);
			}
		}

		/// <summary>
		/// this method will check the existence of a fileName</br>
		/// 1. it will check the local model folder </br>
		/// 2. it will check all the environment_settings and all sub folders</br>
		/// </summary>
		/// <param name="myModel">the model whose attributes folder is checked first</param>
		/// <param name="filenm">file name</param>
		/// <param name="ext">target extension</param>
		/// <param name="errorWhenNotFound">if true it will fire an error it can't be found</param>
		/// <param name="errTxt">extra text added to the warning</param>
		/// <returns>true when the file was found</returns>
		public bool CheckFileExistence(Model myModel, string filenm, string ext, bool errorWhenNotFound, string errTxt)
		{
			// For example, "Symbols" and "dim" give "Symbols.dim".
			string fileName = filenm + "." + ext;

			bool bRes = false;
			// Search order: the model's attributes folder, XS_ENVIRONMENT, XS_FIRM, then each
			// XS_PROJECT entry. The first hit wins, and only each folder itself is checked.
			string CheckPath = myModel.GetInfo().ModelPath;
			// ModelPath must not be empty. The trailing backslash lets the file name be appended
			// directly.
			if (CheckPath[CheckPath.Length - 1] != '\\')
				CheckPath += "\\";
			bRes = System.IO.File.Exists(CheckPath + "attributes\\" + fileName);
			if (!bRes)
			{
				// CheckPath is reused, and the option's value replaces it through ref.
				Tekla.Structures.TeklaStructuresSettings.GetAdvancedOption("XS_ENVIRONMENT", ref CheckPath);

				if (CheckPath.Length > 0)
				{
					if (CheckPath[CheckPath.Length - 1] != '\\')
						CheckPath += "\\";
					bRes = System.IO.File.Exists(CheckPath + fileName);
				}
			}
			if (!bRes)
			{
				Tekla.Structures.TeklaStructuresSettings.GetAdvancedOption("XS_FIRM", ref CheckPath);
				if (CheckPath.Length > 0)
				{
					if (CheckPath[CheckPath.Length - 1] != '\\')
						CheckPath += "\\";
					bRes = System.IO.File.Exists(CheckPath + fileName);
				}
			}

			if (!bRes)
			{
				Tekla.Structures.TeklaStructuresSettings.GetAdvancedOption("XS_PROJECT", ref CheckPath);
				// XS_PROJECT may list several folders separated by ';'. For example, "a;b" gives
				// two folders, searched in that order.
				string[] searchList = CheckPath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < searchList.Length; i++)
				{
					CheckPath = searchList[i].Trim();
					if (CheckPath[CheckPath.Length - 1] != '\\')
						CheckPath += "\\";
					bRes = System.IO.File.Exists(CheckPath + fileName);
					if (bRes)
						break;
				}
			}

			if (!bRes && errorWhenNotFound)
			{
				// The warning is added only when asked for; the return value tells the caller
				// either way.
				Logger.GetInstance().AddWarning("Warning File " + filenm + " not Found!!" + errTxt + StringTable.GetString(16477), LogItemInformationType.NOTHING);
			}
			return bRes;
		}

		/// <summary>
		/// Search can look in the model folder or the setting folder,retrieving all files of a specific type.
		/// </summary>
		/// <param name="folderpath">folder to search</param>
		/// <param name="extension">extension including the leading dot</param>
		/// <returns>List[string] with path and length and not starting with '\'</returns>
		private List<string> SearchForFile(string folderpath, string extension)
		{
			List<string> fullNameOfFiles = new List<string>();
			DirectoryInfo directoryInfo = new DirectoryInfo(folderpath);
			try
			{
				foreach (FileInfo fi in directoryInfo.GetFiles("*"+extension))
				{
					// folderpath must end with '\' because the name is appended directly.
					fullNameOfFiles.Add(folderpath + fi.Name);
				}

			}
			catch (Exception e)
			{
				Logger.GetInstance().AddException(e.Message, LogItemInformationType.NOTHING);
			}
			return fullNameOfFiles;
		}

		/// <summary>
		/// Retrieve all the file names of a particular type from the model / settings folder.
		/// path is not starting with \ this needs to be added manually
		/// </summary>
		/// <param name="extension">extension with or without the leading dot</param>
		/// <returns>full paths of the found files</returns>
		public List<string> GetSettingFilePath(string extension)
		{
			List<string> listWithResults = new List<string>();
			// A dot is added only when there is none at all: "dim" becomes ".dim", and ".dim"
			// stays as it is.
			if (!extension.Contains("."))
			{
				extension = "." + extension;
			}
			
			Tekla.Structures.Model.Model myModel = new Tekla.Structures.Model.Model();
			// Without a connection to Tekla Structures the list is empty.
			if (myModel.GetConnectionStatus())
			{
				List<string> listFileNames = new List<string>();
				string CheckPath = myModel.GetInfo().ModelPath;
				
				// Folders are read as environment, project, firm, then the model's attributes
				// folder. A later file with the same name replaces the earlier one, so the model
				// folder takes precedence over all of them.
				Tekla.Structures.TeklaStructuresSettings.GetAdvancedOption("XS_ENVIRONMENT", ref CheckPath);
				if (CheckPath.Length > 0)
				{
					if (CheckPath[CheckPath.Length - 1] != '\\')
						CheckPath += "\\";
					listFileNames.Clear();
					listFileNames = SearchForFile(CheckPath, extension);
					foreach (string fileName in listFileNames)
					{
						AddItemIntoFileNameList(fileName, ref listWithResults);
					}
				}

				Tekla.Structures.TeklaStructuresSettings.GetAdvancedOption("XS_PROJECT", ref CheckPath);
				string[] searchList = CheckPath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (string projectPath in searchList) 
				{
					CheckPath = projectPath.Trim();
					if (CheckPath[CheckPath.Length - 1] != '\\')
						CheckPath += "\\";
					listFileNames.Clear();
					listFileNames = SearchForFile(CheckPath, extension);
					foreach (string fileName in listFileNames)
					{
						AddItemIntoFileNameList(fileName, ref listWithResults);
					}
				}

				Tekla.Structures.TeklaStructuresSettings.GetAdvancedOption("XS_FIRM", ref CheckPath);
				if (CheckPath.Length > 0)
				{
					if (CheckPath[CheckPath.Length - 1] != '\\')
						CheckPath += "\\";
					listFileNames.Clear();
					listFileNames = SearchForFile(CheckPath, extension);
					foreach (string fileName in listFileNames)
					{
						AddItemIntoFileNameList(fileName, ref listWithResults);
					}
				}

				CheckPath = myModel.GetInfo().ModelPath;
				if (CheckPath[CheckPath.Length - 1] != '\\')
					CheckPath += "\\";
				CheckPath += "attributes\\";
				listFileNames.Clear();
				listFileNames = SearchForFile(CheckPath, extension);
				foreach (string fileName in listFileNames)
				{
					AddItemIntoFileNameList(fileName, ref listWithResults);
				}
			}
			return listWithResults;
		}

		/// <summary>
		/// Since the files can exist in the model and environment settings folder
		/// a step is added to replace the obsolete filename by the previous found
		/// search in setting folder here we need to replace it not add it.
		/// </summary>
		/// <param name="file">full path of the found file</param>
		/// <param name="list">list of found files</param>
		public void AddItemIntoFileNameList(string file, ref List<string> list)
		{
			// The file name is the text after the last backslash. A path ending in '\' gives an
			// empty name and is ignored.
			string[] tokens = file.Split('\\');
			string fileName = tokens[tokens.Length - 1];
			if (fileName.Length == 0)
				return;
			bool bExists = false;
			for (int i = 0; i < list.Count; i++)
			{
				// EndsWith is case-sensitive, so "A.dim" and "a.dim" stay as two entries.
				if (list[i].Trim().EndsWith("\\" + fileName.Trim()))
				{
					bExists = true;
				}
			}
			if (bExists)
			{
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i].Trim().EndsWith("\\" + fileName.Trim()))
					{
						// Every entry with the same name is replaced by the newer path.
						list[i] = file;//Replace file with model folder
					}
				}
			}
			else//Add file into list
			{
				list.Add(file);
			}
		}
	}
}
