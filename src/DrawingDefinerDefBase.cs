/*
 * Holds the shared base for settings-backed definition singletons and the static routines that
 * route a configuration path or module name to the matching singleton. The static dispatchers
 * compare the extension or module text with entries from StringTable and act on the singleton
 * returned by that class's GetInstance, so each recognised extension reaches one definition class.
 * Assigning SettingName builds a new Settings object from the path and passes it through the
 * virtual Settings property. HandleSettingFile and the GetDimList readers then use that property
 * to find the file on disk and to read numbered key series from it.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Windows.Forms;
using System.IO;

using Tekla.Structures;
using Tekla.Structures.Drawing;
using Tekla.Structures.Drawing.UI;

using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Filtering;
using Tekla.Structures.Filtering.Categories;
using DrawTools.Core;

using DrawTools;

namespace DrawTools
{
    /// <summary>
    /// Base type for the definition classes; it provides setting-file lookup and indexed key
    /// readers, while loading is left to the virtual ReadFromFile.
    /// </summary>
    public class DrawingDefinerDefBase
    {
        /// <summary>
        /// Number of indexed keys the list readers probe: with 100, suffixes run from "00" to "99".
        /// </summary>
        protected int numDimRefs;
        /// <summary>
        /// Sentinel passed as the default to Settings.Read, so a returned value equal to it means
        /// the key is absent.
        /// </summary>
        protected string notExisting;

        /// <summary>
        /// Backing store for the Settings setter; the base getter does not return it, so reading it
        /// through the property depends on a derived override.
        /// </summary>
        protected pelnovel.Settings settings;    

        /// <summary>
        /// Written by the SettingName setter; nothing in this class reads it back.
        /// </summary>
        protected string settingName;

        protected DrawingDefinerDefBase()
        {           
            this.numDimRefs = 100;
            this.notExisting = "NOT_EXISTING";
        }

        /// <summary>
        /// The base getter returns null and the setter only stores the value, so HandleSettingFile
        /// and the GetDimList readers need a derived getter that yields a Settings instance.
        /// </summary>
        public virtual pelnovel.Settings Settings
        {
            get
            {
                return null;
            }
            set
            {
                settings = value;
            }
        }

        //Setter
        public String SettingName
        {
            // Each assignment replaces the Settings object, so any values held by the previous
            // instance are no longer reached through this property.
            set
            {
                this.settingName = value;
                Settings = new pelnovel.Settings(value);
            }
        }

        /// <summary>
        /// Every access goes to FileHandler.GetInstance, so no reference is stored on this object.
        /// </summary>
        public FileHandler FileHandler
        {
            get
            {
                return FileHandler.GetInstance();
            }
        }

        /// <summary>
        /// Shorthand for ReadFromFile(true); the static dispatchers below call the overload with
        /// false instead.
        /// </summary>
        public bool ReadFromFile()
        {
            return ReadFromFile(true);
        }

        /// <summary>
        /// Overridden by derived definition classes; the base version loads nothing and reports
        /// false.
        /// </summary>
        public virtual bool ReadFromFile(bool handleFile)
        {
            return false;
        }


        #region Static functions
        /// <summary>
        /// Writes a configuration file for the definition class chosen by the file's extension: it
        /// reloads that singleton with ReadFromFile(false) and then calls SaveToFile. The extension
        /// is the text after the last dot of the last backslash-separated segment, so
        /// "C:\cfg\grid.abc" gives "grid.abc" and then "abc". A name with no dot yields the whole
        /// file name as its extension, and an extension that matches no entry does nothing.
        /// </summary>
        static public void WriteDefaultConfigurationFile(String fullFileName)
        {      
            // An empty path returns early, before any splitting.
            if (fullFileName.Length == 0)
                return;

            string[] parts_A = fullFileName.Split('\\');
            string fileName = parts_A[parts_A.Length - 1];
            // A path ending in a backslash leaves an empty last segment, so nothing is written.
            if (fileName.Length == 0)
                return;
            
            string[] parts_B = fileName.Split('.');
            string extension = parts_B[parts_B.Length - 1];
            
            // Equals is an ordinal, case-sensitive comparison, so an extension that differs from
            // the table entry only in letter case matches no branch.
            if (extension.Equals(StringTable.GetString(27320)))
            {
                CreateSymbolsDefs.GetInstance().ReadFromFile(false);
                CreateSymbolsDefs.GetInstance().SaveToFile();
            }
            else if (extension.Equals(StringTable.GetString(27274)))
            {
                CurvedDimlinesDefs.GetInstance().ReadFromFile(false);
                CurvedDimlinesDefs.GetInstance().SaveToFile();
            }
            else if (extension.Equals(StringTable.GetString(27291)))
            {
                DimCogDefs.GetInstance().ReadFromFile(false);
                DimCogDefs.GetInstance().SaveToFile();
            }
            else if (extension.Equals(StringTable.GetString(27292)))
            {
                DimConcreteView1Defs.GetInstance().ReadFromFile(false);
                DimConcreteView1Defs.GetInstance().SaveToFile();
            }
            else if (extension.Equals(StringTable.GetString(27372)))
            {
                DimConcreteView2Defs.GetInstance().ReadFromFile(false);
                DimConcreteView2Defs.GetInstance().SaveToFile();
            }
            else if (extension.Equals(StringTable.GetString(27331)))
            {
                DimTopViewDefs.GetInstance().ReadFromFile(false);
                DimTopViewDefs.GetInstance().SaveToFile();
            }
            else if (extension.Equals(StringTable.GetString(27336)))
            {
                GridDimDefs.GetInstance().ReadFromFile(false);
                GridDimDefs.GetInstance().SaveToFile();
            }
            else if (extension.Equals(StringTable.GetString(27344)))
            {
                LabelPosDefs.GetInstance().ReadFromFile(false);
                LabelPosDefs.GetInstance().SaveToFile();
            }
            else if (extension.Equals(StringTable.GetString(27354)))
            {
                LoadViewSettingDefs.GetInstance().ReadFromFile(false);
                LoadViewSettingDefs.GetInstance().SaveToFile();
            }
            else if (extension.Equals(StringTable.GetString(27178)))
            {
                SetAbsDimDefs.GetInstance().ReadFromFile(false);
                SetAbsDimDefs.GetInstance().SaveToFile();
            }        
            else if (extension.Equals(StringTable.GetString(27184)))
            {
                SymCastMoldSideDefs.GetInstance().ReadFromFile(false);
                SymCastMoldSideDefs.GetInstance().SaveToFile();
            }
            else if (extension.Equals(StringTable.GetString(27136)))
            {
                SymFoundationPilesDefs.GetInstance().ReadFromFile(false);
                SymFoundationPilesDefs.GetInstance().SaveToFile();
            }
            else if (extension.Equals(StringTable.GetString(27157)))
            {
                TopViewDepthDefs.GetInstance().ReadFromFile(false);
                TopViewDepthDefs.GetInstance().SaveToFile(); 
            }
            else if (extension.Equals(StringTable.GetString(27232)))
            {
                DepositMarksDefs.GetInstance().ReadFromFile(false);
                DepositMarksDefs.GetInstance().SaveToFile();
            }
            else if (extension.Equals(StringTable.GetString(27251)))
            {
                WizardDefs.GetInstance().ReadFromFile(false);
                WizardDefs.GetInstance().SaveToFile();
            }
        }

        /// <summary>
        /// Uses the same extension parsing as WriteDefaultConfigurationFile and passes the full
        /// path, not the bare file name, to the matching singleton's SettingName setter. That
        /// setter stores the path and builds a new Settings object from it, so this static call
        /// chooses which file the singleton later reads. Empty input or an extension that matches
        /// no entry changes nothing.
        /// </summary>
        static public void SetSettingName(String settingName)
        {
            if (settingName.Length == 0)
                return;

            string[] parts_A = settingName.Split('\\');
            string file = parts_A[parts_A.Length - 1];
            if(file.Length == 0)
                return;

            string[] parts_B = file.Split('.');
            if(parts_B.Length == 0)
                return;

            string extension = parts_B[parts_B.Length - 1];
            // A path ending in a dot gives an empty extension, which is skipped here rather than
            // compared.
            if(extension.Length > 0)
            {
                if(extension.Equals(StringTable.GetString(27320)))
                {
                    CreateSymbolsDefs.GetInstance().SettingName = settingName;
                }
                else if(extension.Equals(StringTable.GetString(27274)))
                {
                    CurvedDimlinesDefs.GetInstance().SettingName = settingName;
                }
                else if(extension.Equals(StringTable.GetString(27232)))
                {
                    DepositMarksDefs.GetInstance().SettingName = settingName;
                }
                else if(extension.Equals(StringTable.GetString(27291)))
                {
                    DimCogDefs.GetInstance().SettingName = settingName;
                }
                else if(extension.Equals(StringTable.GetString(27292)))
                {
                    DimConcreteView1Defs.GetInstance().SettingName = settingName;
                }
                else if(extension.Equals(StringTable.GetString(27372)))
                {
                    DimConcreteView2Defs.GetInstance().SettingName = settingName;
                }
                else if(extension.Equals(StringTable.GetString(27331)))
                {
                    DimTopViewDefs.GetInstance().SettingName = settingName;
                }
                else if(extension.Equals(StringTable.GetString(27336)))
                {
                    GridDimDefs.GetInstance().SettingName = settingName;
                }
                else if(extension.Equals(StringTable.GetString(27344)))
                {
                    LabelPosDefs.GetInstance().SettingName = settingName;
                }
                else if(extension.Equals(StringTable.GetString(27354)))
                {
                    LoadViewSettingDefs.GetInstance().SettingName = settingName;
                }
                else if(extension.Equals(StringTable.GetString(27178)))
                {
                    SetAbsDimDefs.GetInstance().SettingName = settingName;
                }
                else if(extension.Equals(StringTable.GetString(27184)))
                {
                    SymCastMoldSideDefs.GetInstance().SettingName = settingName;
                }
                else if(extension.Equals(StringTable.GetString(27136)))
                {
                    SymFoundationPilesDefs.GetInstance().SettingName = settingName;
                }
                else if(extension.Equals(StringTable.GetString(27157)))
                {
                    TopViewDepthDefs.GetInstance().SettingName = settingName;
                }
                else if(extension.Equals(StringTable.GetString(27251)))
                {
                    WizardDefs.GetInstance().SettingName = settingName;
                }
            }
        }

        /// <summary>
        /// Unlike SetSettingName, the argument is compared directly with the table entries, with no
        /// path or dot splitting. The result is the FileName of the matching singleton's current
        /// Settings object, which may differ from the path that was passed in if HandleSettingFile
        /// has since moved it to another folder. Empty input or no match returns an empty string.
        /// </summary>
        static public String GetSettingName(String moduleName)
        {
            if (moduleName.Length > 0)
            {
                if(moduleName.Equals(StringTable.GetString(27320)))
                    return CreateSymbolsDefs.GetInstance().Settings.FileName;
                else if(moduleName.Equals(StringTable.GetString(27274)))
                    return CurvedDimlinesDefs.GetInstance().Settings.FileName;
                else if(moduleName.Equals(StringTable.GetString(27291)))
                    return DimCogDefs.GetInstance().Settings.FileName;
                else if(moduleName.Equals(StringTable.GetString(27292)))
                    return DimConcreteView1Defs.GetInstance().Settings.FileName;
                else if(moduleName.Equals(StringTable.GetString(27372)))
                    return DimConcreteView2Defs.GetInstance().Settings.FileName;
                else if(moduleName.Equals(StringTable.GetString(27331)))
                    return DimTopViewDefs.GetInstance().Settings.FileName;
                else if(moduleName.Equals(StringTable.GetString(27336)))
                    return GridDimDefs.GetInstance().Settings.FileName;
                else if(moduleName.Equals(StringTable.GetString(27344)))
                    return LabelPosDefs.GetInstance().Settings.FileName;
                else if(moduleName.Equals(StringTable.GetString(27354)))
                    return LoadViewSettingDefs.GetInstance().Settings.FileName;
                else if(moduleName.Equals(StringTable.GetString(27178)))
                    return SetAbsDimDefs.GetInstance().Settings.FileName;
                else if(moduleName.Equals(StringTable.GetString(27184)))
                    return SymCastMoldSideDefs.GetInstance().Settings.FileName;
                else if(moduleName.Equals(StringTable.GetString(27136)))
                    return SymFoundationPilesDefs.GetInstance().Settings.FileName;
                else if(moduleName.Equals(StringTable.GetString(27157)))
                    return TopViewDepthDefs.GetInstance().Settings.FileName;
                else if(moduleName.Equals(StringTable.GetString(27232)))
                    return DepositMarksDefs.GetInstance().Settings.FileName;
                else if(moduleName.Equals(StringTable.GetString(27251)))
                    return WizardDefs.GetInstance().Settings.FileName;
            }
            return string.Empty;
        }
        #endregion Static functions

        /// <summary>
        /// Searches for the settings file's bare name in a fixed order and points Settings.FileName
        /// at the first copy found: the model's attributes folder, then the folders given by the
        /// XS_FIRM and XS_TEMPLATE_DIRECTORY options, and then each entry of XS_PROJECT. The
        /// model's attributes path is assigned before its existence is checked, so when nothing is
        /// found FileName keeps that path, and the warning names it. With no model connection no
        /// folder is searched, FileName stays as it was, and false is returned with the warning.
        /// </summary>
        protected bool HandleSettingFile()
        {
            String shortFileName = System.IO.Path.GetFileName(Settings.FileName);

            bool fileExists = false;
            string fileName = Settings.FileName;

            Model mod = new Model();
            if (mod.GetConnectionStatus())
            {
                string modelPath = mod.GetInfo().ModelPath;
                // Appends a trailing backslash when it is missing, so "C:\m" and "C:\m\" both
                // produce "C:\m\attributes\name".
                if (modelPath[modelPath.Length - 1] != '\\')
                    modelPath += "\\";
                string newFileName = modelPath + @"attributes\" + shortFileName;
                Settings.FileName = newFileName;

                fileExists = System.IO.File.Exists(newFileName);

                if (fileExists == false)
                {
                    // The option value is written into modelPath by ref, replacing the model
                    // folder that was just used.
                    TeklaStructuresSettings.GetAdvancedOption("XS_FIRM", ref modelPath);
                    if (modelPath.Length > 0)
                    {
                        if (modelPath[modelPath.Length - 1] != '\\')
                            modelPath += "\\";
                        fileName = modelPath + shortFileName;
                        fileExists = System.IO.File.Exists(fileName);
                        // Later searches replace FileName only when the file is found, so a miss
                        // leaves the model attributes path in place.
                        if (fileExists)
                            Settings.FileName = fileName;
                    }
                }

                if (fileExists == false)
                {
                    TeklaStructuresSettings.GetAdvancedOption("XS_TEMPLATE_DIRECTORY", ref modelPath);
                    if (modelPath.Length > 0)
                    {
                        if (modelPath[modelPath.Length - 1] != '\\')
                            modelPath += "\\";
                        fileName = modelPath + shortFileName;
                        fileExists = System.IO.File.Exists(fileName);
                        if (fileExists)
                            Settings.FileName = fileName;
                    }
                }

                if (fileExists == false)
                {
                    TeklaStructuresSettings.GetAdvancedOption("XS_PROJECT", ref modelPath);
                    // XS_PROJECT may hold several folders separated by semicolons. Empty entries
                    // are dropped and each entry is trimmed, so "a; ;b" is searched as "a" and
                    // then "b" after the blank entry is skipped.
                    string[] folder = modelPath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                    for(int i = 0; i < folder.Length; i++)
                    {
                        modelPath = folder[i].Trim();
                        if (modelPath.Length == 0)
                            continue;
                        if (modelPath[modelPath.Length - 1] != '\\')
                            modelPath += "\\";
                        fileName = modelPath + shortFileName;
                        fileExists = System.IO.File.Exists(fileName);
                        if (fileExists)
                        {
                            Settings.FileName = fileName;
                            // The first folder that holds the file wins; later folders are not
                            // checked.
                            break;
                        }
                    }
                }
            }

            if(fileExists == false)
                Logger.GetInstance().AddWarning("Attribute file: " + Settings.FileName + " for delivered with Drawing Definier is missing", LogItemInformationType.NOTHING);

            return fileExists;
        }

        /// <summary>
        /// Reads keys named dimOrgStr plus a two-digit index, so a prefix "DIM" is probed as
        /// "DIM00" through "DIM99", and collects each value in index order. Missing keys leave no
        /// gap marker, so values at indices 00 and 05 end up at positions 0 and 1. The list is
        /// cleared first, so earlier contents are discarded even if no key exists.
        /// </summary>
        protected void GetDimList(string dimOrgStr, ref List<string> lstDim)
        {
            string lineStr = "";
            string testStr = notExisting;
            lstDim.Clear();

            for (int i = 0; i < this.numDimRefs; ++i)
            {
                lineStr = dimOrgStr + i.ToString("d2");
                testStr = this.Settings.Read(lineStr, notExisting);

                // Check if line exists
                if (string.Compare(testStr, notExisting, true) != 0)
                {
                    lstDim.Add(testStr);  
                }
            }
        }

        /// <summary>
        /// Same key scan as the string overload, but each value is parsed with Convert.ToBoolean,
        /// which accepts "True" or "False" in any case.
        /// </summary>
        protected void GetDimList(string dimOrgStr, ref List<bool> lstDim)
        {
            string lineStr = "";
            string testStr = notExisting;
            bool valueBool = false;
            lstDim.Clear();

            for (int i = 0; i < this.numDimRefs; ++i)
            {
                lineStr = dimOrgStr + i.ToString("d2");
                testStr = this.Settings.Read(lineStr, notExisting);

                // Check if line exists
                if (string.Compare(testStr, notExisting, true) != 0)
                {
                    try
                    {
                        valueBool = Convert.ToBoolean(testStr);
                        lstDim.Add(valueBool);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Same key scan, with values parsed by Convert.ToInt32; text such as "12.5" or a number
        /// beyond the Int32 range throws and is skipped.
        /// </summary>
        protected void GetDimList(string dimOrgStr, ref List<int> lstDim)
        {
            string lineStr = "";
            string testStr = notExisting;
            int valueInt = 0;
            lstDim.Clear();

            for (int i = 0; i < this.numDimRefs; ++i)
            {
                lineStr = dimOrgStr + i.ToString("d2");
                testStr = this.Settings.Read(lineStr, notExisting);

                // Check if line exists
                if (string.Compare(testStr, notExisting, true) != 0)
                {
                    try
                    {
                        valueInt = Convert.ToInt32(testStr);
                        lstDim.Add(valueInt);
                    }
                    catch
                    {
                    }

                }
            }
        }

        protected void GetDimList(string dimOrgStr, ref List<double> lstDim)
        {
            string lineStr = "";
            string testStr = notExisting;
            double valueDouble = 0;
            lstDim.Clear();

            for (int i = 0; i < this.numDimRefs; ++i)
            {
                lineStr = dimOrgStr + i.ToString("d2");
                testStr = this.Settings.Read(lineStr, notExisting);

                // Check if line exists
                if (string.Compare(testStr, notExisting, true) != 0)
                {
                    try
                    {
                        valueDouble = Convert.ToDouble(testStr);
                        lstDim.Add(valueDouble);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Same as the string overload, but it also records each found key's index in lstSequence,
        /// so gaps stay visible. For example, if only "DIM00" and "DIM03" exist, lstDim gets two
        /// values and lstSequence gets 0 and 3. Both lists are cleared first and always end up the
        /// same length.
        /// </summary>
        protected void GetDim2List(string dimOrgStr, ref List<string> lstDim, ref List<int> lstSequence)
        {
            string lineStr = "";
            string testStr = notExisting;
            lstDim.Clear();

            lstSequence.Clear();

            for (int i = 0; i < this.numDimRefs; ++i)
            {
                lineStr = dimOrgStr + i.ToString("d2");
                testStr = this.Settings.Read(lineStr, notExisting);

                // Check if line exists
                if (string.Compare(testStr, notExisting, true) != 0)
                {
                    lstDim.Add(testStr);
                    lstSequence.Add(i);
                }
            }
        }
    }
}
