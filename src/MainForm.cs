/*
 * Runs a chosen set of drawing tools over Tekla Structures drawings from a single toolbar window,
 * and saves which tools are enabled and visible. Tool state lives in _toolsArray, indexed 0 to 13;
 * the button CheckedChanged handlers, SetOptions and SaveToSettings all read or write it, and the
 * settings singleton stores it between sessions. Pressing start checks the drawing scope chosen in
 * the combo box and works out a progress total. It then activates each drawing and hands it to
 * TreatOneDrawing, which runs every enabled tool in a fixed order, logs through Logger, and places
 * views and saves. Position 13 swaps in per-drawing flags, which are backed up first and restored
 * afterwards, while right-clicking a tool button lists its setting files for choosing or editing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

using ToolStripExtensions;

using pelnovel;

using TSD=Tekla.Structures.Drawing;
using TSM=Tekla.Structures.Model;

using DrawTools.Core;

/// <summary>
/// This is the namespace for the one and only MainForm
/// for the Drawing Definer [DR001] Tekla Structures application.
/// </summary>
namespace DrawTools
{
    /// <summary>
    /// Summary description for MainForm.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Single drawing handler created in the constructor and shared by the connection check,
        /// drawing enumeration, activation, saving and every tool constructor in TreatOneDrawing.
        /// </summary>
        private TSD.DrawingHandler _drawingHandler;
        
        #region Fields
        /// <summary>
        /// One flag per tool position. SetOptions, InitToolBar and TreatOneDrawing address
        /// positions 0 to 13 by number, and a set flag means that tool runs on the next start.
        /// </summary>
        private bool[] _toolsArray;
        /// <summary>
        /// Backup of _toolsArray taken before a per-drawing definition overwrites the flags, so the
        /// user's own choice can be put back after the drawing or when the form closes.
        /// </summary>
        private bool[] _toolsTempArray;
        /// <summary>
        /// True while _toolsTempArray holds a backup not yet copied back. SetTempArrayFromArray
        /// sets it and SetArrayFromTempArray clears it.
        /// </summary>
        private bool _toolsArrayFirst;
        
        /// <summary>
        /// Tool runs finished in the current start, incremented after each executed tool other than
        /// position 13, and divided by _numberOfIterations for the progress bar.
        /// </summary>
        private int _iterationsCounter;
        
        /// <summary>
        /// Count of set flags in _toolsArray, refreshed by SetNumberOfModes; a value of zero blocks
        /// a start.
        /// </summary>
        private int _numberOfModes;
        
        // number-of-iterations total
        private int _numberOfIterations;
        
        /// <summary>
        /// Drawings in the chosen scope: 1 for the active drawing, otherwise the enumerator's
        /// GetSize.
        /// </summary>
        private int _numberOfDrawings;
        /// <summary>
        /// Checked between drawings and before each tool. It is set when the start button becomes
        /// unchecked or when validation fails, and cleared when the start button becomes checked.
        /// </summary>
        private bool _stopRequested;
        /// <summary>
        /// Tooltip of the toolbar item under the cursor at the last right-click; reset on every
        /// mouse-down and after a setting-file item is clicked.
        /// </summary>
        private string _toolTipText = string.Empty;
        /// <summary>
        /// Lazily built cache behind ToolNumbersEnumStringList; null until first read.
        /// </summary>
        private List< string > _enumStringList;
        /// <summary>
        /// Lower-cased tool names from the last per-drawing definition, turned into a flag string
        /// by GetCheckedState.
        /// </summary>
        private List< string > _elementNamesList = new List< string >();
        /// <summary>
        /// Setting file paths from the last per-drawing definition, handed one by one to
        /// DrawingDefinerDefBase by StampDrawing.
        /// </summary>
        private List< string > _selectedNamesList = new List< string >();
        /// <summary>
        /// Model event subscription used only for the exit notification; unregistered once the form
        /// has closed.
        /// </summary>
        private TSM.Events _driverTSEvents;
        
        /// <summary>
        /// Localization helper kept for the form's lifetime; it stays null if its construction
        /// throws.
        /// </summary>
        private CSLocalization _cslocExchanger;
        #endregion Fields
        
        #region Constructors
        /// <summary>
        /// Order matters in this constructor. Controls must exist before InitializeFromFile sets
        /// their checked and visible states. Both flag arrays must be allocated before that,
        /// because SetOptions and the CheckedChanged handlers it triggers write into _toolsArray.
        /// </summary>
        public MainForm()
        {
            this.InitializeComponent();
            
            UIPosition p = new UIPosition(this, true);
            
            // Both arrays get one slot per ToolNumbers value below LASTNOTUSED. Code throughout
            // this form indexes slots 0 to 13 directly, so LASTNOTUSED must be at least 14.
            this._toolsArray = new bool[(int)ToolNumbers.LASTNOTUSED];
            
            this._toolsTempArray = new bool[(int)ToolNumbers.LASTNOTUSED];
            
            this.InitializeFromFile();
            
            this._iterationsCounter = 0;
            
            this._numberOfModes = 0;
            
            this._numberOfDrawings = 0;
            
            this._numberOfIterations = 0;
            
            this._stopRequested = false;
            
            _drawingHandler = new TSD.DrawingHandler();
            
            // The connection is checked once at construction. Without one, the status label turns
            // red with a message, but the form still opens.
            if (!_drawingHandler.GetConnectionStatus())
            {
                statusLabelSetMessages.ForeColor = System.Drawing.Color.Red;
                statusLabelSetMessages.Text = StringTable.GetString(29756);
            }
            
            ////////////////// help system:
            new UIHelp(this, mainFormHelpProvider, StringTable.GetString(24756));
            
            this.InitializeLocalization();
            
            // A failure to create or register the subscription shows the same red status message
            // as a missing connection. The form stays usable; if only Register threw,
            // _driverTSEvents is non-null and is still unregistered on close.
            try
            {
                this._driverTSEvents = new TSM.Events();
                this._driverTSEvents.TeklaStructuresExit += new TSM.Events.TeklaStructuresExitDelegate(this.OnDriverTSEventsTeklaStructuresExit);
                this._driverTSEvents.Register();
            }
            catch
            {
                this.statusLabelSetMessages.ForeColor = System.Drawing.Color.Red;
                this.statusLabelSetMessages.Text = StringTable.GetString(29756);
            }
        }
        #endregion Constructors
        
        #region Properties
        /// <summary>
        /// Fetches DefaultSetting.GetInstance() on each access. This form relies on repeated calls
        /// giving the same object, since values set through one access, such as SettingFilename,
        /// are used by a later one, such as ReadFromFile.
        /// </summary>
        private DefaultSetting SetObj
        {
            get
            {
                return DefaultSetting.GetInstance();
            }
        }
        
        /// <summary>
        /// Lower-cased ToolNumbers names, built once on first read. GetCheckedState uses their
        /// order to decide which position each name's flag lands in.
        /// </summary>
        public List< string > ToolNumbersEnumStringList
        {
            get
            {
                if (_enumStringList == null)
                    _enumStringList = CacheEnumStrings();
                return _enumStringList;
            }
        }
        
        /// <summary>
        /// Fetched on each use. A start calls Begin, per-drawing and per-tool activation, End and
        /// SaveToFile on it, so all of these must reach the same Logger.
        /// </summary>
        public Logger InformationLog
        {
            get
            {
                return Logger.GetInstance();
            }
        }
        #endregion Properties
        
        #region Init
        /// <summary>
        /// Localizes the form's controls through CSLocalization using table entry 29800. Any
        /// exception is swallowed, leaving the form in its designer text rather than failing to
        /// open.
        /// </summary>
        private void InitializeLocalization()
        {
            try
            {
                this._cslocExchanger = new CSLocalization(StringTable.GetString(29800));
                
                this._cslocExchanger.Localize(this);
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Loads the settings file and turns it into control state. SetOptions and InitToolBar read
        /// characters 0 to 13 of their strings, so the built flag string and VisibleTools must each
        /// have at least 14 characters. VisibleTools must also be at least as long as Options for
        /// the Substring calls below.
        /// </summary>
        private void InitializeFromFile()
        {
            // Default settings
            
            this.SetObj.SettingFilename = Application.StartupPath + StringTable.GetString(27252) + this.SetObj.DefSettingFilename;
            
            this.SetObj.ReadFromFile();
            
            // Appends the version and program identifier from the loaded settings to the title
            // that InitializeComponent set.
            this.Text = this.Text + StringTable.GetString(29769) + this.SetObj.VersionNumber + StringTable.GetString(29781) + this.SetObj.ProgramIdentifierNumber + StringTable.GetString(29786);
            
            // Restores the window geometry that SaveToSettings stored through GeometryToString.
            this.SetObj.GeometryFromString(this);
            
            // The selected index is the drawing scope: 0 means all drawings, 1 selected drawings,
            // 2 the active drawing, as the start handler and SetNumberDrawingsForPossibleErrors
            // read it.
            driverComboBox.SelectedIndex = this.SetObj.WhichDrawings;
            
            string initString = String.Empty;
            
            // A saved flag survives only when its tool is also visible. Position i gets entry
            // 24809 when both Options and VisibleTools hold it there, otherwise entry 24826, so a
            // tool saved as enabled but hidden starts unchecked.
            for ( int i = 0; i < this.SetObj.Options.Length; i++  )
            {
                if   ( ( this.SetObj.Options.Substring( i, 1 ).Equals(StringTable.GetString(24809))) &&
                      ( this.SetObj.VisibleTools.Substring( i, 1 ).Equals(StringTable.GetString(24809))) )
                {
                    initString = initString + StringTable.GetString(24809);
                }
                else
                {
                    initString = initString + StringTable.GetString(24826);
                }
            }
            
            // With updateGUI true, every button's Checked is assigned. That fires each button's
            // CheckedChanged handler when the value changes, keeping images and _toolsArray in
            // step.
            this.SetOptions(initString, true);
            
            // Visibility comes straight from VisibleTools, independently of the checked state set
            // just above.
            this.InitToolBar(this.SetObj.VisibleTools);
            
            // Width depends only on the count of visible tools in VisibleTools.
            this.UpdateFormSize();
        }
        
        #region EnumConvert
        /// <summary>
        /// Builds the list in Enum.GetNames order, which follows the enum's underlying values. It
        /// lower-cases each name and leaves out the one equal to table entry 29784.
        /// </summary>
        private List< string > CacheEnumStrings()
        {
            List< string > list = new List< string >();
            #region TypeMapping
            foreach (string enumString in Enum.GetNames( typeof( ToolNumbers ) ))
            {
                if (!enumString.Equals(StringTable.GetString(29784)))
                {
                    list.Add(enumString.ToLower());
                }
            }
            #endregion TypeMapping
            return list;
        }
        #endregion EnumConvert
        
        #region Options
        /// <summary>
        /// Copies every flag into the backup and marks it pending. TreatOneDrawing calls this
        /// before a per-drawing definition replaces the flags.
        /// </summary>
        private void SetTempArrayFromArray()
        {
            for (int i = 0; i < this._toolsArray.Length; i++)
            {
                this._toolsTempArray[i] = this._toolsArray[i];
            }
            
            this._toolsArrayFirst = true;
        }
        
        /// <summary>
        /// Restores the flags saved by SetTempArrayFromArray and clears the pending mark, so the
        /// closing handler does not restore a second time.
        /// </summary>
        private void SetArrayFromTempArray()
        {
            for (int i = 0; i < this._toolsTempArray.Length; i++)
            {
                this._toolsArray[i] = this._toolsTempArray[i];
            }
            
            this._toolsArrayFirst = false;
        }
        
        /// <summary>
        /// Builds a flag string of LASTNOTUSED positions in which only position 13 can be on, then
        /// applies it with GUI update. Called with true, it checks only the model definition button
        /// and unchecks all others; their handlers clear the matching flags too.
        /// </summary>
        private void SetOptions( bool onOff )
        {
            string newOptions = String.Empty;
            for (int i = 0; i < (int)ToolNumbers.LASTNOTUSED; i++)
            {
                // Every position other than 13 gets entry 24826 whatever onOff is.
                if   ( ( i == 13 ) && ( onOff ) )
                {
                    newOptions = newOptions + StringTable.GetString(24809);
                }
                else if   ( ( i == 13 ) && ( !onOff ) )
                {
                    newOptions = newOptions + StringTable.GetString(24826);
                }
                else
                {
                    newOptions = newOptions + StringTable.GetString(24826);
                }
            }
            
            this.SetOptions(newOptions, true);
        }
        
        /// <summary>
        /// Applies a flag string to _toolsArray. Position k becomes true only when character k is
        /// '1'. With updateGUI, the matching button's Checked is set too, which runs that button's
        /// handler when the value changes. Characters beyond 13 are not read.
        /// </summary>
        private void SetOptions(string inputString, bool updateGUI)
        {
            // SetOptions hardcoded to 14...
            
            if (inputString[13] == '1')
            {
                // Position 13 is handled first because checking the model definition button runs a
                // handler that clears every flag. Setting the other positions afterwards keeps
                // that clearing from wiping them out.
                this._toolsArray[13] = true;

                if (updateGUI)
                {
                    modelDefinitionToolStripButton.Checked = true;
                }
            }
            else
            {
                this._toolsArray[13] = false;

                if (updateGUI)
                {
                    modelDefinitionToolStripButton.Checked = false;
                }
            }
            
            // Positions 0 to 9 follow in order, each tied to its own toolbar button and flag slot.
            if (inputString[0] == '1')
            {
                this._toolsArray[0] = true;

                if (updateGUI)
                {
                    topRightDirectionToolStripButton.Checked = true;
                }
            }
            else
            {
                this._toolsArray[0] = false;

                if (updateGUI)
                {
                    topRightDirectionToolStripButton.Checked = false;
                }
            }
            
            if (inputString[1] == '1')
            {
                this._toolsArray[1] = true;

                if (updateGUI)
                {
                    directionToolStripButton.Checked = true;
                }
            }
            else
            {
                this._toolsArray[1] = false;

                if (updateGUI)
                {
                    directionToolStripButton.Checked = false;
                }
            }
            
            if (inputString[2] == '1')
            {
                this._toolsArray[2] = true;

                if (updateGUI)
                {
                    dimensionToolStripButton.Checked = true;
                }
            }
            else
            {
                this._toolsArray[2] = false;

                if (updateGUI)
                {
                    dimensionToolStripButton.Checked = false;
                }
            }
            
            if (inputString[3] == '1')
            {
                this._toolsArray[3] = true;

                if (updateGUI)
                {
                    grindingDressingToolStripButton.Checked = true;
                }
            }
            else
            {
                this._toolsArray[3] = false;

                if (updateGUI)
                {
                    grindingDressingToolStripButton.Checked = false;
                }
            }
            
            if (inputString[4] == '1')
            {
                this._toolsArray[4] = true;

                if (updateGUI)
                {
                    invisibleLinesToolStripButton.Checked = true;
                }
            }
            else
            {
                this._toolsArray[4] = false;

                if (updateGUI)
                {
                    invisibleLinesToolStripButton.Checked = false;
                }
            }
            
            if (inputString[5] == '1')
            {
                this._toolsArray[5] = true;

                if (updateGUI)
                {
                    paperSizeToolStripButton.Checked = true;
                }
            }
            else
            {
                this._toolsArray[5] = false;

                if (updateGUI)
                {
                    paperSizeToolStripButton.Checked = false;
                }
            }
            
            if (inputString[6] == '1')
            {
                this._toolsArray[6] = true;

                if (updateGUI)
                {
                    stairTreadTopToolStripButton.Checked = true;
                }
            }
            else
            {
                this._toolsArray[6] = false;

                if (updateGUI)
                {
                    stairTreadTopToolStripButton.Checked = false;
                }
            }
            
            if (inputString[7] == '1')
            {
                this._toolsArray[7] = true;

                if (updateGUI)
                {
                    stairTreadRearEdgeToolStripButton.Checked = true;
                }
            }
            else
            {
                this._toolsArray[7] = false;

                if (updateGUI)
                {
                    stairTreadRearEdgeToolStripButton.Checked = false;
                }
            }
            
            if (inputString[8] == '1')
            {
                this._toolsArray[8] = true;

                if (updateGUI)
                {
                    rebarHookToolStripButton.Checked = true;
                }
            }
            else
            {
                this._toolsArray[8] = false;

                if (updateGUI)
                {
                    rebarHookToolStripButton.Checked = false;
                }
            }
            
            if (inputString[9] == '1')
            {
                this._toolsArray[9] = true;

                if (updateGUI)
                {
                    stampToolStripButton.Checked = true;
                }
            }
            else
            {
                this._toolsArray[9] = false;

                if (updateGUI)
                {
                    stampToolStripButton.Checked = false;
                }
            }
            
            // Positions 11 and 12 come before 10. The order among these has no effect, because
            // each of their handlers touches only its own flag.
            if (inputString[11] == '1')
            {
                this._toolsArray[11] = true;

                if (updateGUI)
                {
                    endLineToolStripButton.Checked = true;
                }
            }
            else
            {
                this._toolsArray[11] = false;

                if (updateGUI)
                {
                    endLineToolStripButton.Checked = false;
                }
            }
            
            if (inputString[12] == '1')
            {
                this._toolsArray[12] = true;

                if (updateGUI)
                {
                    cutLineToolStripButton.Checked = true;
                }
            }
            else
            {
                this._toolsArray[12] = false;

                if (updateGUI)
                {
                    cutLineToolStripButton.Checked = false;
                }
            }
            
            // Position 10 is last. The early return when it is set only skips the final block,
            // which applies to the unset case.
            if (inputString[10] == '1')
            {
                this._toolsArray[10] = true;
                
                if (updateGUI)
                {
                    numbersToolStripButton.Checked = true;
                }
                
                return;
            }
            else
            {
                this._toolsArray[10] = false;
            }
            
            if (updateGUI)
            {
                numbersToolStripButton.Checked = false;
            }
        }
        
        /// <summary>
        /// Returns LASTNOTUSED copies of table entry 24826 joined together. GetCheckedState uses it
        /// for a null or empty list.
        /// </summary>
        private string GetAllOffString()
        {
            string allOffString = String.Empty;
            
            for (int i = 0; i < (int)ToolNumbers.LASTNOTUSED; i++)
            {
                allOffString = allOffString + StringTable.GetString(24826);
            }
            
            return allOffString;
        }
        
        /// <summary>
        /// Maps a list of tool names to a flag string. For each cached name, in order, it appends
        /// entry 24809 if the list contains that name, otherwise 24826. Matching is exact and
        /// case-sensitive. For example, a list holding only the third cached name yields off, off,
        /// on, then off for every remaining name.
        /// </summary>
        private string GetCheckedState( List< string > localCheckedToolItems )
        {
            string returnString = String.Empty;
            
            if   ( ( localCheckedToolItems == null ) ||
                  ( localCheckedToolItems.Count == 0 ) )
            {
                returnString = this.GetAllOffString();
            }
            else
            {
                foreach (string myString in this.ToolNumbersEnumStringList)
                {
                    if (localCheckedToolItems.Contains(myString))
                    {
                        returnString = returnString + StringTable.GetString(24809);
                    }
                    else
                    {
                        returnString = returnString + StringTable.GetString(24826);
                    }
                }
            }
            
            return returnString;
        }
        
        /// <summary>
        /// Writes _toolsArray into SetObj.Options (entry 24809 for set, 24826 for clear), stores
        /// the combo box index and window geometry, then saves the file. It is called at each start
        /// and on closing.
        /// </summary>
        private void SaveToSettings()
        {
            this.SetObj.Options = String.Empty;
            
            for ( int i = 0; i < this._toolsArray.Length; i++ )
            {
                if ( this._toolsArray[i] )
                {
                    this.SetObj.Options = this.SetObj.Options + StringTable.GetString(24809);
                }
                else
                {
                    this.SetObj.Options = this.SetObj.Options + StringTable.GetString(24826);
                }
            }
            
            this.SetObj.WhichDrawings = driverComboBox.SelectedIndex;
            
            this.SetObj.WindowGeometry = this.SetObj.GeometryToString( this );
            
            this.SetObj.SaveToFile();
        }
        
        /// <summary>
        /// Shows or hides each tool button from characters 0 to 13 of initState. Only the character
        /// '1' makes a button visible.
        /// </summary>
        private void InitToolBar(string initState)
        {
            if (initState[13] == '1')
            {
                this.modelDefinitionToolStripButton.Visible = true;
            }
            else
            {
                this.modelDefinitionToolStripButton.Visible = false;
            }
            
            if (initState[0] == '1')
            {
                this.topRightDirectionToolStripButton.Visible = true;
            }
            else
            {
                this.topRightDirectionToolStripButton.Visible = false;
            }
            
            if (initState[1] == '1')
            {
                this.directionToolStripButton.Visible = true;
            }
            else
            {
                this.directionToolStripButton.Visible = false;
            }
            
            if (initState[2] == '1')
            {
                this.dimensionToolStripButton.Visible = true;
            }
            else
            {
                this.dimensionToolStripButton.Visible = false;
            }
            
            if (initState[3] == '1')
            {
                this.grindingDressingToolStripButton.Visible = true;
            }
            else
            {
                this.grindingDressingToolStripButton.Visible = false;
            }
            
            if (initState[4] == '1')
            {
                this.invisibleLinesToolStripButton.Visible = true;
            }
            else
            {
                this.invisibleLinesToolStripButton.Visible = false;
            }
            
            if (initState[5] == '1')
            {
                this.paperSizeToolStripButton.Visible = true;
            }
            else
            {
                this.paperSizeToolStripButton.Visible = false;
            }
            
            if (initState[6] == '1')
            {
                this.stairTreadTopToolStripButton.Visible = true;
            }
            else
            {
                this.stairTreadTopToolStripButton.Visible = false;
            }
            
            if (initState[7] == '1')
            {
                this.stairTreadRearEdgeToolStripButton.Visible = true;
            }
            else
            {
                this.stairTreadRearEdgeToolStripButton.Visible = false;
            }
            
            if (initState[8] == '1')
            {
                this.rebarHookToolStripButton.Visible = true;
            }
            else
            {
                this.rebarHookToolStripButton.Visible = false;
            }
            
            if (initState[9] == '1')
            {
                this.stampToolStripButton.Visible = true;
            }
            else
            {
                this.stampToolStripButton.Visible = false;
            }
            
            if (initState[11] == '1')
            {
                this.endLineToolStripButton.Visible = true;
            }
            else
            {
                this.endLineToolStripButton.Visible = false;
            }
            
            if (initState[12] == '1')
            {
                this.cutLineToolStripButton.Visible = true;
            }
            else
            {
                this.cutLineToolStripButton.Visible = false;
            }
            
            // Position 10 is handled last and returns early when visible; the fall-through hides
            // it otherwise.
            if (initState[10] == '1')
            {
                this.numbersToolStripButton.Visible = true;
                return;
            }
            
            this.numbersToolStripButton.Visible = false;
        }
        #endregion Options
        #endregion Init
        
        #region DialogEvents
        /// <summary>
        /// Before saving, any backup left by a per-drawing definition is copied back. The settings
        /// file then keeps the user's flags rather than those derived from the last drawing.
        /// </summary>
        private void OnMainFormFormClosing( object sender, FormClosingEventArgs e )
        {
            if (this._toolsArrayFirst)
            {
                this.SetArrayFromTempArray();
            }
            
            this.SaveToSettings();
        }
        #endregion DialogEvents
        
        #region GuiEvents
        /// <summary>
        /// Every tool handler follows one pattern: position i shows image 2i+1 from imageList3 when
        /// checked and image 2i when not, and mirrors Checked into _toolsArray[i]. Here position 1
        /// uses images 3 and 2.
        /// </summary>
        private void OnDirectionToolStripButtonCheckedChanged( object sender, EventArgs e )
        {
            if ((sender as ToolStripButton).Checked)
            {
                directionToolStripButton.Image = this.imageList3.Images[3];
                this._toolsArray[1] = true;
                return;
            }
            
            directionToolStripButton.Image = this.imageList3.Images[2];
            this._toolsArray[1] = false;
        }
        
        private void OnDimensionToolStripButtonCheckedChanged( object sender, EventArgs e )
        {
            if ((sender as ToolStripButton).Checked)
            {
                dimensionToolStripButton.Image = this.imageList3.Images[5];
                this._toolsArray[2] = true;
                return;
            }
            
            dimensionToolStripButton.Image = this.imageList3.Images[4];
            this._toolsArray[2] = false;
        }
        
        private void OnInvisibleLinesToolStripButtonCheckedChanged( object sender, EventArgs e )
        {
            if ((sender as ToolStripButton).Checked)
            {
                invisibleLinesToolStripButton.Image = this.imageList3.Images[9];
                this._toolsArray[4] = true;
                return;
            }
            
            invisibleLinesToolStripButton.Image = this.imageList3.Images[8];
            this._toolsArray[4] = false;
        }
        
        private void OnPaperSizeToolStripButtonCheckedChanged( object sender, EventArgs e )
        {
            if ((sender as ToolStripButton).Checked)
            {
                paperSizeToolStripButton.Image = this.imageList3.Images[11];
                this._toolsArray[5] = true;
                return;
            }
            
            paperSizeToolStripButton.Image = this.imageList3.Images[10];
            this._toolsArray[5] = false;
        }
        
        private void OnRebarHookToolStripButtonCheckedChanged( object sender, EventArgs e )
        {
            if ((sender as ToolStripButton).Checked)
            {
                rebarHookToolStripButton.Image = this.imageList3.Images[17];
                this._toolsArray[8] = true;
                return;
            }
            
            rebarHookToolStripButton.Image = this.imageList3.Images[16];
            this._toolsArray[8] = false;
        }
        
        private void OnStairTreadTopToolStripButtonCheckedChanged( object sender, EventArgs e )
        {
            if ((sender as ToolStripButton).Checked)
            {
                stairTreadTopToolStripButton.Image = this.imageList3.Images[13];
                this._toolsArray[6] = true;
                return;
            }
            
            stairTreadTopToolStripButton.Image = this.imageList3.Images[12];
            this._toolsArray[6] = false;
        }
        
        private void OnStairTreadRearEdgeToolStripButtonCheckedChanged( object sender, EventArgs e )
        {
            if ((sender as ToolStripButton).Checked)
            {
                stairTreadRearEdgeToolStripButton.Image = this.imageList3.Images[15];
                this._toolsArray[7] = true;
                return;
            }
            
            stairTreadRearEdgeToolStripButton.Image = this.imageList3.Images[14];
            this._toolsArray[7] = false;
        }
        
        private void OnGrindingDressingToolStripButtonCheckedChanged( object sender, EventArgs e )
        {
            if ((sender as ToolStripButton).Checked)
            {
                grindingDressingToolStripButton.Image = this.imageList3.Images[7];
                this._toolsArray[3] = true;
                return;
            }
            
            grindingDressingToolStripButton.Image = this.imageList3.Images[6];
            this._toolsArray[3] = false;
        }
        
        /// <summary>
        /// Position 0 follows the same pattern with images 1 and 0.
        /// </summary>
        private void OnTopRightDirectionToolStripButtonCheckedChanged( object sender, EventArgs e )
        {
            if ((sender as ToolStripButton).Checked)
            {
                this.topRightDirectionToolStripButton.Image = this.imageList3.Images[1];
                this._toolsArray[0] = true;
                return;
            }
            
            this.topRightDirectionToolStripButton.Image = this.imageList3.Images[0];
            this._toolsArray[0] = false;
        }
        
        private void OnStampToolStripButtonCheckedChanged( object sender, EventArgs e )
        {
            if ((sender as ToolStripButton).Checked)
            {
                stampToolStripButton.Image = this.imageList3.Images[19];
                this._toolsArray[9] = true;
                return;
            }
            
            stampToolStripButton.Image = this.imageList3.Images[18];
            this._toolsArray[9] = false;
        }
        
        private void OnEndLineToolStripButtonCheckedChanged( object sender, EventArgs e )
        {
            if ((sender as ToolStripButton).Checked)
            {
                endLineToolStripButton.Image = this.imageList3.Images[23];
                this._toolsArray[11] = true;
                return;
            }
            
            endLineToolStripButton.Image = this.imageList3.Images[22];
            this._toolsArray[11] = false;
        }
        
        private void OnCutLineToolStripButtonCheckedChanged( object sender, EventArgs e )
        {
            if ((sender as ToolStripButton).Checked)
            {
                cutLineToolStripButton.Image = this.imageList3.Images[25];
                this._toolsArray[12] = true;
                return;
            }
            
            cutLineToolStripButton.Image = this.imageList3.Images[24];
            this._toolsArray[12] = false;
        }
        
        /// <summary>
        /// Checking this button clears every flag and then sets position 13, so per-drawing
        /// definition starts with no other tool flagged; the other buttons' Checked state is left
        /// as it is. Unchecking only clears position 13. Images 27 and 26 follow the 2i+1 and 2i
        /// pattern.
        /// </summary>
        private void OnModelDefinitionToolStripButtonCheckedChanged( object sender, EventArgs e )
        {
            if ((sender as ToolStripButton).Checked)
            {
                for (int i = 0; i < this._toolsArray.Length; i++)
                {
                    this._toolsArray[i] = false;
                }
                modelDefinitionToolStripButton.Image = this.imageList3.Images[27];
                this._toolsArray[13] = true;
                
                return;
            }
            
            modelDefinitionToolStripButton.Image = this.imageList3.Images[26];
            this._toolsArray[13] = false;
        }
        
        /// <summary>
        /// With CheckOnClick, a press toggles Checked before Click is raised. Checking therefore
        /// clears _stopRequested ahead of OnStartToolStripButtonClick. Unchecking sets it, and that
        /// includes the reset at the end of a run. imageList4 image 1 shows when checked and image
        /// 0 when unchecked.
        /// </summary>
        private void OnStartToolStripButtonCheckedChanged( object sender, EventArgs e )
        {
            if ((sender as ToolStripButton).Checked)
            {
                startToolStripButton.Image = imageList4.Images[1];
                this._stopRequested = false;
                return;
            }
            
            startToolStripButton.Image = imageList4.Images[0];
            this._stopRequested = true;
        }
        
        /// <summary>
        /// Position 10 uses images 21 and 20.
        /// </summary>
        private void OnNumbersToolStripButtonCheckedChanged( object sender, EventArgs e )
        {
            if ((sender as ToolStripButton).Checked)
            {
                numbersToolStripButton.Image = this.imageList3.Images[21];
                this._toolsArray[10] = true;
                return;
            }
            
            numbersToolStripButton.Image = this.imageList3.Images[20];
            this._toolsArray[10] = false;
        }
        
        /// <summary>
        /// Right-click handler for the start button. It hit-tests every toolbar item against the
        /// cursor. For an item whose tooltip starts with table entry 30116, it rebuilds
        /// contextMenuStrip1 with one entry that opens the log file. A left click only resets
        /// _toolTipText.
        /// </summary>
        private void OnStartToolStripButtonMouseDown( object sender, MouseEventArgs args )
        {
            this._toolTipText = string.Empty;
            
            if (args.Button != MouseButtons.Right) return;
            
            for (int i = 0; i < advToolStrip.Items.Count; i++)
            {
                // The cursor is converted to toolbar client coordinates because item Bounds are
                // relative to the toolbar.
                System.Drawing.Point mousePoint = advToolStrip.PointToClient(Control.MousePosition);
                
                if (!advToolStrip.Items[i].Bounds.Contains(mousePoint)) continue;
                
                this._toolTipText = advToolStrip.Items[i].ToolTipText;
                
                if (!this._toolTipText.StartsWith(StringTable.GetString(30116))) continue;
                
                contextMenuStrip1.Items.Clear();
                contextMenuStrip1.Items.Add(StringTable.GetString(30127));
                contextMenuStrip1.Items[0].MouseDown += new MouseEventHandler(OnContextMenuStripItem1MouseDown);
                contextMenuStrip1.Items[0].ToolTipText = StringTable.GetString(30140);
                
                contextMenuStrip1.Show(Control.MousePosition);
            }
        }
        
        /// <summary>
        /// Right-click handler shared by all tool buttons. The first space-separated word of the
        /// hit item's tooltip, lower-cased, is taken as the tool name. The handler then lists that
        /// tool's setting files plus a default one in contextMenuStrip1, in reverse order, and
        /// highlights the one DrawingDefinerDefBase reports as current.
        /// </summary>
        private void OnToolStripButtonMouseDown( object sender, MouseEventArgs args )
        {
            this._toolTipText = string.Empty;
            
            if (args.Button != MouseButtons.Right) return;
            
            for (int i = 0; i < advToolStrip.Items.Count; i++)
            {
                System.Drawing.Point mousePoint = advToolStrip.PointToClient(Control.MousePosition);
                
                if (!advToolStrip.Items[i].Bounds.Contains(mousePoint)) continue;
                
                this._toolTipText = advToolStrip.Items[i].ToolTipText;
                
                string modelPath = GetModelPath();
                
                string[] toolTipWords = this._toolTipText.Split(new char[] { ' ' });
                
                if (toolTipWords.Length == 0) continue;
                
                string toolName = toolTipWords[0].ToLower();
                
                // GetPath asks FileHandler for the setting files known for this tool name. This
                // list is then extended and reversed in place.
                List< string > settingFiles = GetPath(toolName);
                
                // The default file is the model path joined by entry 30191 and the tool name. It
                // is added only if not already present after trimming; when added it is last, so
                // the Reverse below puts it at the top of the menu.
                string defaultSettingFile = modelPath + StringTable.GetString(30191) + toolName;
                
                if (!settingFiles.Contains(defaultSettingFile.Trim()))
                {
                    settingFiles.Add(defaultSettingFile);
                }
                
                string currentSetting = DrawingDefinerDefBase.GetSettingName(toolName);
                
                // A non-empty setting name without the separator entry 27252 is treated as
                // relative. It is prefixed with the model path and entry 30153 so it can be
                // compared with the full paths in the menu.
                if ((currentSetting.Length > 0) && (!currentSetting.Contains(StringTable.GetString(27252))))
                {
                    currentSetting = modelPath + StringTable.GetString(30153) + currentSetting;
                }
                
                contextMenuStrip1.Items.Clear();
                
                settingFiles.Reverse();
                
                for (int iii = 0; iii < settingFiles.Count; iii++)
                {
                    contextMenuStrip1.Items.Add(settingFiles[iii]);
                    // Name keeps the full path even when Text is shortened below. Selection,
                    // highlighting and the item tooltip all rely on Name.
                    contextMenuStrip1.Items[iii].Name = contextMenuStrip1.Items[iii].Text;
                    
                    // Unless full paths are configured, the text shows only the part after the
                    // last backslash. A path ending in a backslash keeps its full text, because
                    // that last part is empty.
                    if (!this.SetObj.ContextMenuFileFullPath)
                    {
                        string[] pathParts = contextMenuStrip1.Items[iii].Text.Split(new char[] { '\\' });
                        string fileName = pathParts[pathParts.Length - 1];
                        
                        if (fileName.Length > 0)
                        {
                            contextMenuStrip1.Items[iii].Text = fileName;
                        }
                    }
                    
                    // Rewrites entry 30164 as entry 27252 in currentSetting. A value starting with
                    // 30164 keeps that start and converts only its remainder from character 2 on;
                    // any other value is converted throughout. This runs on every pass, on the
                    // already rewritten value.
                    if (currentSetting.StartsWith(StringTable.GetString(30164)) && (currentSetting.Length > 2))
                    {
                        string restOfPath = currentSetting.Substring(2);
                        restOfPath = restOfPath.Replace(StringTable.GetString(30164), StringTable.GetString(27252));
                        currentSetting = StringTable.GetString(30164) + restOfPath;
                    }
                    else
                    {
                        currentSetting = currentSetting.Replace(StringTable.GetString(30164), StringTable.GetString(27252));
                    }
                    
                    // An exact, case-sensitive match against the full path marks the current
                    // setting file in light blue.
                    if (contextMenuStrip1.Items[iii].Name.Equals(currentSetting))
                    {
                        contextMenuStrip1.Items[iii].BackColor = System.Drawing.Color.LightBlue;
                    }
                    
                    // Handlers go on freshly created items, since Items.Clear removed the previous
                    // ones along with their subscriptions.
                    contextMenuStrip1.Items[iii].MouseDown += new MouseEventHandler(OnRealFilenameMouseDown);
                    contextMenuStrip1.Items[iii].ToolTipText = contextMenuStrip1.Items[iii].Name;
                }
                
                contextMenuStrip1.Show(Control.MousePosition);
            }
        }
        
        /// <summary>
        /// Used when per-drawing definitions are on and the scope is not the active drawing. It
        /// runs ModelDrawingDefiner on each drawing in scope and adds up how many flags its result
        /// sets, so the progress total follows per-drawing flags. Example: two drawings flagging 3
        /// and 2 tools give 5.
        /// </summary>
        private void SetNumberDrawingsForPossibleErrors()
        {
            TSD.DrawingEnumerator drawingEnum = null;
            
            List< TSD.Drawing > listOfDrawings = new List< TSD.Drawing >();
            
            int numberOfIterationsLocal = 0;

            // Same scope index as elsewhere: 2 active drawing, 1 selected, 0 all. Any other index
            // leaves the list empty and the total at zero.
            switch (driverComboBox.SelectedIndex)
            {
                case 2:
                    TSD.Drawing activeDrawing = _drawingHandler.GetActiveDrawing();
                    
                    if (activeDrawing != null)
                    {
                        listOfDrawings.Add(activeDrawing);
                    }
                    break;
                    
                case 1:
                    drawingEnum = _drawingHandler.GetDrawingSelector().GetSelected();
                    
                    while (drawingEnum.MoveNext())
                    {
                        if (drawingEnum.Current != null)
                        {
                            listOfDrawings.Add(drawingEnum.Current);
                        }
                    }
                    break;
                    
                case 0:
                    drawingEnum = _drawingHandler.GetDrawings();
                    
                    while (drawingEnum.MoveNext())
                    {
                        if (drawingEnum.Current != null)
                        {
                            listOfDrawings.Add(drawingEnum.Current);
                        }
                    }
                    break;
                    
                default:
                    break;
            }
            
            foreach (TSD.Drawing drawing in listOfDrawings)
            {
                ModelDrawingDefiner definer = new ModelDrawingDefiner();
                
                // DoIt is called with false here, as TreatOneDrawing does, and only the definer's
                // Extensions are read afterwards; the drawing is not activated first.
                definer.DoIt(drawing, false);
                
                string checkedState = this.GetCheckedState(definer.Extensions);
                
                // Counts characters equal to '1' in the flag string returned for this drawing.
                for (int i = 0; i < checkedState.Length; i++)
                {
                    if (checkedState[i].Equals('1'))
                    {
                        numberOfIterationsLocal++;
                    }
                }
            }
            
            this._numberOfIterations = numberOfIterationsLocal;
        }
        
        /// <summary>
        /// Runs the whole batch on the UI thread. It saves settings, validates the scope and flags,
        /// and prepares logging and caches. It then processes each drawing through TreatOneDrawing,
        /// resets the progress bar, unchecks start and reports from the log's error, exception and
        /// warning counts.
        /// </summary>
        private void OnStartToolStripButtonClick( object sender, EventArgs eventArgs )
        {
            // Saving first means the settings file holds the flags chosen on the toolbar before
            // any per-drawing definition changes them.
            this.SaveToSettings();
            
            int whichDrawings = driverComboBox.SelectedIndex;
            
            TSD.DrawingEnumerator drawingEnum = null;
            
            #region Preprocessing
            
            #region InitializeNumberOfElementsToProcess
            // Active-drawing scope fails when no drawing is open or when per-drawing definitions
            // are enabled. When both apply, both messages are joined into one box.
            if (whichDrawings == 2)
            {
                this._numberOfDrawings = 1;
                
                TSD.Drawing activeDrawing = this._drawingHandler.GetActiveDrawing();
                
                string strError = string.Empty;
                bool error = false;
                if (activeDrawing == null) 
                {
                    strError = StringTable.GetString(29970);
                    error = true;
                }
                
                if (this._toolsArray[13])
                {
                    strError += StringTable.GetString(30063);
                    error = true;
                }
                
                if (error)
                {
                    MessageBox.Show(strError, StringTable.GetString(24742), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    _stopRequested = true;
                }
            }
            else if (whichDrawings == 1)
            {
                // Selected scope fails when nothing is selected. The enumerator is kept and reused
                // by the processing loop below.
                drawingEnum = this._drawingHandler.GetDrawingSelector().GetSelected();
                this._numberOfDrawings = drawingEnum.GetSize();
                
                if (this._numberOfDrawings < 1)
                {
                    MessageBox.Show(StringTable.GetString(30382), StringTable.GetString(24742), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    _stopRequested = true;
                }
            }
            else
            {
                // All-drawings scope has no empty check; with zero drawings the loop below simply
                // does not run.
                drawingEnum = this._drawingHandler.GetDrawings();
                this._numberOfDrawings = drawingEnum.GetSize();
            }
            
            // A start with no tool enabled is refused. Several failures can each show a box before
            // the single return below.
            this.SetNumberOfModes();
            
            if (this._numberOfModes == 0)
            {
                MessageBox.Show(StringTable.GetString(30336), StringTable.GetString(24742), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                
                _stopRequested = true;
            }
            
            // Any failure above, or a stop already pending, unchecks the button and returns before
            // the cursor, log or caches are touched.
            if (this._stopRequested)
            {
                (sender as ToolStripButton).Checked = false;
                
                // nothing else to do
                
                return;
            }
            #endregion InitializeNumberOfElementsToProcess
            
            #region InitializeProcessing
            // The wait cursor, a zeroed counter, a new log session tagged with the model path and
            // a cleared selection filter cache all come before any drawing is touched.
            this.Cursor = Cursors.WaitCursor;
            
            this._iterationsCounter = 0;
            
            InformationLog.Begin();

            InformationLog.ModelPath = GetModelPath();
            
            RemovePropertiesCache();
            #endregion InitializeProcessing
            #endregion Preprocessing
            
            // The active drawing is processed as it is, without SetActiveDrawing or
            // CloseActiveDrawing. The total is the number of enabled tools times one drawing, so 4
            // tools give 4 iterations.
            if (whichDrawings == 2)
            {
                this.SetNumberOfModes();
                
                this._numberOfIterations = this._numberOfModes * this._numberOfDrawings;
                
                this.TreatOneDrawing(whichDrawings, drawingEnum);
            }
            else
            {
                // With per-drawing definitions, the total is precomputed drawing by drawing.
                // Otherwise it is enabled tools times drawings; for example, 3 tools over 4
                // drawings gives 12.
                if (this._toolsArray[13])
                {
                    this.SetNumberDrawingsForPossibleErrors();
                }
                else
                {
                    this.SetNumberOfModes();
                    
                    this._numberOfIterations = this._numberOfModes * this._numberOfDrawings;
                }
                
                // Each drawing is activated before TreatOneDrawing, which reads the active drawing
                // rather than the enumerator. A stop ends the loop before the next drawing is
                // opened.
                while (!_stopRequested && drawingEnum.MoveNext())
                {
                    TSD.Drawing drawing = drawingEnum.Current;
                    
                    this._drawingHandler.SetActiveDrawing(drawing, false);
                    
                    this.TreatOneDrawing(whichDrawings, drawingEnum);
                }
                
                // The last activated drawing is closed once after the loop, including after a
                // stop.
                this._drawingHandler.CloseActiveDrawing();
            }
            
            // The stop message appears first and is then replaced by the summary message at the
            // end of this method.
            if (_stopRequested)
            {
                this.SetFancyStatusMessage(null, StringTable.GetString(30353));
            }
            
            // Zeroing the total makes SetPercentageToProgressBar reset the bar to 0.
            this._numberOfIterations = 0;
            
            this.SetPercentageToProgressBar();
            
            this.Cursor = Cursors.Default;
            
            (sender as ToolStripButton).Checked = false;

            InformationLog.End();

            // The log goes to the path from GetLogFilename, the same file that the start button's
            // context menu opens.
            InformationLog.SaveToFile(GetLogFilename());
            
            // The summary escalates. Errors or exceptions add entry 30441; otherwise warnings add
            // entry 30456; otherwise the base message stands.
            string msg = StringTable.GetString(30432);
            
            if   ( ( InformationLog.NumberErrors > 0 ) ||
                  ( InformationLog.NumberExceptions > 0 ) )
            {
                msg = msg + StringTable.GetString(30441);
            }
            else if  ( InformationLog.NumberWarnings > 0)
            {
                msg = msg + StringTable.GetString(30456);
            }
            
            SetFancyStatusMessage(null, msg);
        }
        
        // called from OnStartToolStripButtonClick() only:
        private void TreatOneDrawing(int whichDrawings, TSD.DrawingEnumerator drawingEnumerator)
        {
            // Works on whatever drawing is active, so callers must activate it first. With no
            // active drawing it returns before logging anything and before the try, so the finally
            // block does not run.
            TSD.Drawing drawing = this._drawingHandler.GetActiveDrawing();
            
            if (drawing == null) return;

            // This local is never reassigned, so every tool's DoIt gets false and the finally
            // block places views and saves unless a stop was requested.
            bool drawingAlreadyActivated = false;
            
            // Records whether this drawing swapped in definition flags, so the flags are restored
            // only in that case.
            bool definitionApplied = false;

            // Log entries for this drawing are grouped under its name until DeactivateDrawing.
            InformationLog.ActivateDrawing(drawing.Name);

            InformationLog.AddInfo(StringTable.GetString(30413), LogItemInformationType.DRAWINGNAME, true );

            try
            {
                // Per-drawing definition runs first because it replaces the flags every later
                // block tests. The user's flags are backed up, ModelDrawingDefiner reports tool
                // names and setting files for this drawing, and those names become the new flags.
                if ((!_stopRequested) && (this._toolsArray[13]) && (drawing != null))
                {
                    definitionApplied = true;
                    
                    this.SetTempArrayFromArray();
                    
                    this.SetFancyStatusMessage(drawing, StringTable.GetString(30428));

                    InformationLog.ActivateTool(StringTable.GetString(30428));

                    ModelDrawingDefiner iDrawing = new ModelDrawingDefiner();
                    
                    iDrawing.DoIt(drawing, drawingAlreadyActivated );
                    
                    this._elementNamesList.Clear();
                    this._selectedNamesList.Clear();
                    this._elementNamesList = iDrawing.Extensions;
                    this._selectedNamesList = iDrawing.FilePaths;
                    
                    // Names are lower-cased in place to match the lower-case names that
                    // GetCheckedState compares against.
                    for ( int iii = 0; iii < this._elementNamesList.Count; iii++ )
                    {
                        this._elementNamesList[iii] = this._elementNamesList[iii].ToLower();
                    }
                    
                    string newOptions = this.GetCheckedState(_elementNamesList);
                    
                    // First the buttons are reset so only the definition button is checked; then
                    // the per-drawing flags are written without touching the buttons. In the
                    // opposite order, the button handlers would overwrite the new flags.
                    this.SetOptions(true);
                    
                    this.SetOptions(newOptions, false);
                    
                    // The setting files from the definer are handed to DrawingDefinerDefBase
                    // before any tool runs on this drawing.
                    this.StampDrawing();
                    
                    InformationLog.DeactivateTool();
                }
                
                // The remaining tools run in a fixed order by position: 10, 1, 2, 4, 5, 8, 6, 7,
                // 3, 0, 9, 11, 12. Each block re-checks _stopRequested, shows and logs the tool
                // name, runs the tool on this drawing, then advances the progress bar.
                if ((!_stopRequested) && (this._toolsArray[10]) && (drawing != null))
                {
                    this.SetFancyStatusMessage(drawing, StringTable.GetString(29891));
                    
                    InformationLog.ActivateTool(StringTable.GetString(29891));

                    InformationLog.AddInfo(StringTable.GetString(30245), LogItemInformationType.TOOLNAME, true);

                    // Each tool object is created fresh for every drawing and receives the shared
                    // drawing handler.
                    ContourTool iDrawing = new ContourTool(_drawingHandler);
                    
                    iDrawing.DoIt(drawing, drawingAlreadyActivated );
                    
                    InformationLog.DeactivateTool();
                    
                    // Counting after DoIt means a tool that throws is not counted, since control
                    // jumps straight to the catch.
                    this.IncreaseNumberOfIterationsCounter();
                    
                    this.SetPercentageToProgressBar();
                }
                
                if ((!_stopRequested) && (this._toolsArray[1]) && (drawing != null))
                {
                    this.SetFancyStatusMessage(drawing, StringTable.GetString(26966));
                    
                    InformationLog.ActivateTool(StringTable.GetString(26966));
                    
                    InformationLog.AddInfo(StringTable.GetString(30245), LogItemInformationType.TOOLNAME, true);
                    
                    TopViewDimensioner iDrawing = new TopViewDimensioner(_drawingHandler);
                    
                    iDrawing.DoIt(drawing, drawingAlreadyActivated );
                    
                    InformationLog.DeactivateTool();
                    
                    this.IncreaseNumberOfIterationsCounter();
                    
                    this.SetPercentageToProgressBar();
                }
                
                if ((!_stopRequested) && (this._toolsArray[2]) && (drawing != null))
                {
                    this.SetFancyStatusMessage(drawing, StringTable.GetString(30259));
                    
                    InformationLog.ActivateTool(StringTable.GetString(30259));

                    InformationLog.AddInfo(StringTable.GetString(30245), LogItemInformationType.TOOLNAME, true);

                    TopViewDepthDrawer iDrawing = new TopViewDepthDrawer(_drawingHandler);
                    
                    iDrawing.DoIt(drawing, drawingAlreadyActivated );
                    
                    InformationLog.DeactivateTool();
                    
                    this.IncreaseNumberOfIterationsCounter();
                    
                    this.SetPercentageToProgressBar();
                }
                
                if ((!_stopRequested) && (this._toolsArray[4]) && (drawing != null))
                {
                    this.SetFancyStatusMessage(drawing, StringTable.GetString(25859));
                    
                    InformationLog.ActivateTool(StringTable.GetString(25859));

                    InformationLog.AddInfo(StringTable.GetString(30245), LogItemInformationType.TOOLNAME, true);
                    
                    SymbolPlacer iDrawing = new SymbolPlacer(_drawingHandler);
                    
                    iDrawing.DoIt(drawing, drawingAlreadyActivated );
                    
                    InformationLog.DeactivateTool();
                    
                    this.IncreaseNumberOfIterationsCounter();
                    
                    this.SetPercentageToProgressBar();
                }
                
                if ((!_stopRequested) && (this._toolsArray[5]) && (drawing != null))
                {
                    this.SetFancyStatusMessage(drawing, StringTable.GetString(30270));

                    InformationLog.ActivateTool(StringTable.GetString(30270));

                    InformationLog.AddInfo(StringTable.GetString(30245), LogItemInformationType.TOOLNAME, true );

                    CogDimensionDrawer iDrawing = new CogDimensionDrawer(_drawingHandler);
                    
                    iDrawing.DoIt(drawing, drawingAlreadyActivated );
                    
                    InformationLog.DeactivateTool();
                    
                    this.IncreaseNumberOfIterationsCounter();
                    
                    this.SetPercentageToProgressBar();
                }
                
                if ((!_stopRequested) && (this._toolsArray[8]) && (drawing != null))
                {
                    this.SetFancyStatusMessage(drawing, StringTable.GetString(30215));

                    InformationLog.ActivateTool(StringTable.GetString(30215));

                    InformationLog.AddInfo(StringTable.GetString(30245), LogItemInformationType.TOOLNAME, true );

                    CastUnitSymbolDrawer iDrawing = new CastUnitSymbolDrawer(_drawingHandler);
                    
                    iDrawing.DoIt(drawing, drawingAlreadyActivated );
                    
                    InformationLog.DeactivateTool();
                    
                    this.IncreaseNumberOfIterationsCounter();
                    
                    this.SetPercentageToProgressBar();
                }
                
                if ((!_stopRequested) && (this._toolsArray[6]) && (drawing != null))
                {
                    this.SetFancyStatusMessage(drawing, StringTable.GetString(30231));

                    InformationLog.ActivateTool(StringTable.GetString(30231));

                    InformationLog.AddInfo(StringTable.GetString(30245), LogItemInformationType.TOOLNAME, true );

                    // Positions 6 and 7 both use ContourDimensioner and differ only in the second
                    // constructor argument, 1 here and 2 below.
                    ContourDimensioner iDrawing = new ContourDimensioner(_drawingHandler, 1);
                    
                    iDrawing.DoIt(drawing, drawingAlreadyActivated );
                    
                    InformationLog.DeactivateTool();
                    
                    this.IncreaseNumberOfIterationsCounter();
                    
                    this.SetPercentageToProgressBar();
                }
                
                if ((!_stopRequested) && (this._toolsArray[7]) && (drawing != null))
                {
                    this.SetFancyStatusMessage(drawing, StringTable.GetString(30310));

                    InformationLog.ActivateTool(StringTable.GetString(30310));

                    InformationLog.AddInfo(StringTable.GetString(30245), LogItemInformationType.TOOLNAME, true );

                    ContourDimensioner iDrawing = new ContourDimensioner(_drawingHandler, 2);
                    
                    iDrawing.DoIt(drawing, drawingAlreadyActivated );
                    
                    InformationLog.DeactivateTool();
                    
                    this.IncreaseNumberOfIterationsCounter();
                    
                    this.SetPercentageToProgressBar();
                }
                
                if ((!_stopRequested) && (this._toolsArray[3]) && (drawing != null))
                {
                    this.SetFancyStatusMessage(drawing, StringTable.GetString(30325));
                    
                    InformationLog.ActivateTool(StringTable.GetString(30325));

                    InformationLog.AddInfo(StringTable.GetString(30245), LogItemInformationType.TOOLNAME, true );

                    AbsDimensionDefiner iDrawing = new AbsDimensionDefiner(_drawingHandler);
                    
                    iDrawing.DoIt(drawing, drawingAlreadyActivated );
                    
                    InformationLog.DeactivateTool();
                    
                    this.IncreaseNumberOfIterationsCounter();
                    
                    this.SetPercentageToProgressBar();
                }
                
                if ((!_stopRequested) && (this._toolsArray[0]) && (drawing != null))
                {
                    this.SetFancyStatusMessage(drawing, StringTable.GetString(27397));
                    
                    InformationLog.ActivateTool(StringTable.GetString(27397));

                    InformationLog.AddInfo(StringTable.GetString(30245), LogItemInformationType.TOOLNAME, true );

                    GridDimensioner iDrawing = new GridDimensioner(_drawingHandler);
                    
                    iDrawing.DoIt(drawing, drawingAlreadyActivated );
                    
                    InformationLog.DeactivateTool();
                    
                    this.IncreaseNumberOfIterationsCounter();
                    
                    this.SetPercentageToProgressBar();
                }
                
                if ((!_stopRequested) && (this._toolsArray[9]) && (drawing != null))
                {
                    this.SetFancyStatusMessage(drawing, StringTable.GetString(30275));
                    
                    InformationLog.ActivateTool(StringTable.GetString(30275));

                    InformationLog.AddInfo(StringTable.GetString(30245), LogItemInformationType.TOOLNAME, true );

                    FoundationPilesDrawer iDrawing = new FoundationPilesDrawer(_drawingHandler);
                    
                    iDrawing.DoIt(drawing, drawingAlreadyActivated );
                    
                    InformationLog.DeactivateTool();
                    
                    this.IncreaseNumberOfIterationsCounter();
                    
                    this.SetPercentageToProgressBar();
                }
                
                if ((!_stopRequested) && (this._toolsArray[11]) && (drawing != null))
                {
                    this.SetFancyStatusMessage(drawing, StringTable.GetString(26558));
                    
                    InformationLog.ActivateTool(StringTable.GetString(26558));

                    InformationLog.AddInfo(StringTable.GetString(30245), LogItemInformationType.TOOLNAME, true );

                    CurvedDimlinesDrawer iDrawing = new CurvedDimlinesDrawer(_drawingHandler);
                    
                    iDrawing.DoIt(drawing, drawingAlreadyActivated );
                    
                    InformationLog.DeactivateTool();
                    
                    this.IncreaseNumberOfIterationsCounter();
                    
                    this.SetPercentageToProgressBar();
                }
                
                if ((!_stopRequested) && (this._toolsArray[12]) && (drawing != null))
                {
                    this.SetFancyStatusMessage(drawing, StringTable.GetString(24854));
                    
                    InformationLog.ActivateTool(StringTable.GetString(24854));

                    InformationLog.AddInfo(StringTable.GetString(30245), LogItemInformationType.TOOLNAME, true );

                    MarkPlacer iDrawing = new MarkPlacer(_drawingHandler);
                    
                    iDrawing.DoIt(drawing, drawingAlreadyActivated );
                    
                    InformationLog.DeactivateTool();
                    
                    this.IncreaseNumberOfIterationsCounter();
                    
                    this.SetPercentageToProgressBar();
                }
                
                // Restores the user's flags only when this drawing replaced them, so the next
                // drawing starts again from the toolbar choice.
                if (this._toolsArrayFirst)
                {
                    if (definitionApplied)
                    {
                        this.SetArrayFromTempArray();
                    }
                }
                
                InformationLog.DeactivateDrawing();
                
                return;
            }
            catch (Exception ex)
            {
                // An exception from any tool stops the remaining tools for this drawing only. It
                // is logged, flags are restored as on success, and the batch moves on to the next
                // drawing unless a stop is pending.
                InformationLog.AddException(ex.ToString(), LogItemInformationType.NOTHING);

                if (this._toolsArrayFirst && definitionApplied)
                {
                    this.SetArrayFromTempArray();
                }

                InformationLog.DeactivateDrawing();

                return;
            }
            finally
            {
                // Runs after both the normal and the exception path. Unless a stop was requested,
                // views are placed and the active drawing is saved, with a message box when saving
                // fails; a drawing reached after a stop is left unsaved.
                if   ( ( !_stopRequested ) &&
                      ( !drawingAlreadyActivated ) )
                {
                    if (drawing != null)
                        drawing.PlaceViews();
                    
                    if (!_drawingHandler.SaveActiveDrawing())
                    {
                        MessageBox.Show(StringTable.GetString(25605), StringTable.GetString(24742), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
            }
        }
        
        /// <summary>
        /// Passes each setting file path from the last definition to
        /// DrawingDefinerDefBase.SetSettingName, in list order.
        /// </summary>
        private void StampDrawing()
        {
            foreach (string settingName in this._selectedNamesList)
            {
                DrawingDefinerDefBase.SetSettingName(settingName);
            }
        }
        
        // called from OnStartToolStripButtonClick() only:
        private void IncreaseNumberOfIterationsCounter()
        {
            this._iterationsCounter++;
        }
        
        /// <summary>
        /// Multiplies before dividing so integer division keeps precision: 5 finished of 12 gives
        /// 100*5/12 = 41, whereas 5/12 first would give 0. A zero total yields 0, and results above
        /// 100 are capped to the bar's default range. DoEvents lets the form repaint and handle
        /// clicks, such as unchecking start, mid-batch.
        /// </summary>
        private void SetPercentageToProgressBar()
        {
            int percentage = 0;
            
            if (this._numberOfIterations != 0)
            {
                percentage = 100 * this._iterationsCounter / this._numberOfIterations;
            }

            if (percentage > 100) percentage = 100;

            this.toolStripProgressBarDrawings.Value = percentage;
            
            System.Windows.Forms.Application.DoEvents();
        }
        
        /// <summary>
        /// Prefixes the drawing name and separator entry 30288 when a drawing is given. DoEvents
        /// makes the text appear at once, while the work continues on the UI thread.
        /// </summary>
        private void SetFancyStatusMessage(TSD.Drawing localDrawing, string messageString)
        {
            if (localDrawing != null)
            {
                this.statusLabelSetMessages.Text = localDrawing.Name + StringTable.GetString(30288) + messageString;
            }
            else
            {
                this.statusLabelSetMessages.Text = messageString;
            }
            
            System.Windows.Forms.Application.DoEvents();
        }
        
        /// <summary>
        /// Counts the set flags; for example, positions 1, 2 and 10 set gives 3.
        /// </summary>
        private void SetNumberOfModes()
        {
            int numberOfModesLocal = 0;
            
            for ( int i = 0; i < this._toolsArray.Length; i++ )
            {
                if ( this._toolsArray[i] )
                {
                    numberOfModesLocal++;
                }
            }
            
            this._numberOfModes = numberOfModesLocal;
        }
        
        /// <summary>
        /// Sizes the form to the toolbar: combo box width plus start button width plus 60, plus 26
        /// per visible tool. With a 115-wide combo box, a 48-wide start button and 5 visible tools,
        /// that is 115 + 48 + 60 + 5*26 = 353. Widths beyond the designer's MaximumSize of 764 are
        /// held at that limit.
        /// </summary>
        private void UpdateFormSize()
        {
            int width = 0;
            
            int visibleToolCount = 0;
            
            string toolbarOptionalString = this.SetObj.VisibleTools;
            
            for ( int iii = 0; iii < toolbarOptionalString.Length; iii++ )
            {
                // Each single character of VisibleTools is compared with entry 24809, so only a
                // one-character entry can ever be counted.
                if (toolbarOptionalString.Substring(iii, 1).Equals(StringTable.GetString(24809)))
                {
                    visibleToolCount++;
                }
            }
            
            width = driverComboBox.Width + startToolStripButton.Width + 60;
            
            width = width + (visibleToolCount * 26);
            
            this.Width = width;
        }
        #endregion GuiEvents
        
        #region ObjectEvents
        /// <summary>
        /// Unregisters the model events after the form has closed. Exceptions are ignored, so
        /// closing completes either way.
        /// </summary>
        private void OnMainFormFormClosed( object sender, FormClosedEventArgs e )
        {
            try
            {
                if (this._driverTSEvents != null)
                    this._driverTSEvents.UnRegister();
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// BeginInvoke queues Close on the form's own thread, so the exit notification can come
        /// from any thread. Close then runs the closing handler, which saves settings.
        /// </summary>
        private void OnDriverTSEventsTeklaStructuresExit()
        {
            this.BeginInvoke(new MethodInvoker(this.Close));
        }
        #endregion ObjectEvents
        
        private void OnMainFormLoad( object sender, EventArgs e )
        {
        }
        
        /// <summary>
        /// Raises the form's HelpRequested event with an empty point.
        /// </summary>
        private void OnButton1Click( object sender, EventArgs e )
        {
            this.OnHelpRequested(new HelpEventArgs(System.Drawing.Point.Empty));
        }
        
        #region Rest
        /// <summary>
        /// Thin wrapper over FileHandler; OnToolStripButtonMouseDown adds to and reverses the list
        /// it returns.
        /// </summary>
        private List< string > GetPath(string toolString)
        {
            return FileHandler.GetInstance().GetSettingFilePath(toolString);
        }
        
        /// <summary>
        /// Creates a Model object on each call and returns its ModelPath. The log file, the default
        /// setting files and the log session all build on this path.
        /// </summary>
        private string GetModelPath()
        {
            string returnString = string.Empty;
            
            TSM.Model tsModel = new TSM.Model();
            if (tsModel != null)
            {
                returnString = tsModel.GetInfo().ModelPath;
            }
            
            return returnString;
        }
        
        /// <summary>
        /// The log file name is table entry 30169 appended to the model path.
        /// </summary>
        private string GetLogFilename()
        {
            return GetModelPath() + StringTable.GetString(30169);
        }
        
        /// <summary>
        /// Clears the selection filter cache for the current model before each start, dropping
        /// anything cached during an earlier run.
        /// </summary>
        private void RemovePropertiesCache()
        {
            TSM.Model model = new TSM.Model();
            if (model != null)
            {
                ModelObjectSelectionFilterCache.GetInstance(model).Clear();
            }
        }
        
        /// <summary>
        /// Opens the log file through Process.Start when it exists; left and right clicks both act.
        /// </summary>
        private void OnContextMenuStripItem1MouseDown( object sender, MouseEventArgs args )
        {
            if (sender == null) return;
            
            if ((args.Button == MouseButtons.Left) || (args.Button == MouseButtons.Right))
            {
                string logFilename = GetLogFilename();
                
                if (File.Exists(logFilename))
                {
                    Process.Start(logFilename);
                }
            }
        }
        
        /// <summary>
        /// A left click makes the item's full path, kept in Name, the current setting. A right
        /// click opens that file: a missing file is first made current and written with default
        /// configuration. Then the program named by entry 29958 is started with the quoted path; if
        /// that throws, the path itself is started, and a second failure is ignored.
        /// </summary>
        private void OnRealFilenameMouseDown( object sender, MouseEventArgs args )
        {
            if (sender == null) return;
            
            if (args.Button == MouseButtons.Left)
            {
                DrawingDefinerDefBase.SetSettingName((sender as ToolStripItem).Name);
            }
            else if (args.Button == MouseButtons.Right)
            {
                string filenameShange = string.Empty;
                
                filenameShange = (sender as ToolStripItem).Name;
                
                if (filenameShange.Length > 0)
                {
                    try
                    {
                        if (!File.Exists(filenameShange))
                        {
                            DrawingDefinerDefBase.SetSettingName(filenameShange);
                            DrawingDefinerDefBase.WriteDefaultConfigurationFile(filenameShange);
                        }
                        
                        Process.Start(StringTable.GetString(29958), "\"" + filenameShange + "\"");
                    }
                    catch
                    {
                        try
                        {
                            Process.Start(filenameShange);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            
            // Clears the remembered tooltip after every click, whichever branch ran.
            this._toolTipText = String.Empty;
        }
        #endregion Rest
        
        #region Windows Designer
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Disposes the designer container, which owns the two image lists and the context menu
            // created with it.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            statusStripDrawings = new System.Windows.Forms.StatusStrip();
            toolStripProgressBarDrawings = new System.Windows.Forms.ToolStripProgressBar();
            statusLabelSetMessages = new System.Windows.Forms.ToolStripStatusLabel();
            imageList3 = new System.Windows.Forms.ImageList(this.components);
            imageList4 = new System.Windows.Forms.ImageList(this.components);
            contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            mainFormHelpProvider = new System.Windows.Forms.HelpProvider();
            advToolStrip = new ToolStripExtensions.ToolStripEx();
            driverComboBox = new System.Windows.Forms.ToolStripComboBox();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            directionToolStripButton = new System.Windows.Forms.ToolStripButton();
            dimensionToolStripButton = new System.Windows.Forms.ToolStripButton();
            invisibleLinesToolStripButton = new System.Windows.Forms.ToolStripButton();
            paperSizeToolStripButton = new System.Windows.Forms.ToolStripButton();
            rebarHookToolStripButton = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            stairTreadTopToolStripButton = new System.Windows.Forms.ToolStripButton();
            stairTreadRearEdgeToolStripButton = new System.Windows.Forms.ToolStripButton();
            grindingDressingToolStripButton = new System.Windows.Forms.ToolStripButton();
            topRightDirectionToolStripButton = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            stampToolStripButton = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            numbersToolStripButton = new System.Windows.Forms.ToolStripButton();
            endLineToolStripButton = new System.Windows.Forms.ToolStripButton();
            cutLineToolStripButton = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            modelDefinitionToolStripButton = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            startToolStripButton = new System.Windows.Forms.ToolStripButton();
            button1 = new System.Windows.Forms.Button();
            statusStripDrawings.SuspendLayout();
            advToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStripDrawings
            // 
            statusStripDrawings.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { toolStripProgressBarDrawings, statusLabelSetMessages});
            statusStripDrawings.Location = new System.Drawing.Point(0, 27);
            statusStripDrawings.Name = StringTable.GetString(30293);
            statusStripDrawings.Size = new System.Drawing.Size(660, 22);
            statusStripDrawings.TabIndex = 12;
            statusStripDrawings.Text = StringTable.GetString(30293);
            // 
            // toolStripProgressBarDrawings
            // 
            toolStripProgressBarDrawings.Name = StringTable.GetString(30624);
            toolStripProgressBarDrawings.Size = new System.Drawing.Size(150, 16);
            // 
            // statusLabelSetMessages
            // 
            statusLabelSetMessages.Name = StringTable.GetString(30650);
            statusLabelSetMessages.Size = new System.Drawing.Size(164, 17);
            statusLabelSetMessages.Text = StringTable.GetString(30604);
            // 
            // imageList3
            // 
            imageList3.ImageStream = ((System.Windows.Forms.ImageListStreamer) (resources.GetObject(StringTable.GetString(30702))));
            imageList3.TransparentColor = System.Drawing.Color.Transparent;
            imageList3.Images.SetKeyName(0, StringTable.GetString(30663));
            imageList3.Images.SetKeyName(1, StringTable.GetString(30673));
            imageList3.Images.SetKeyName(2, StringTable.GetString(30503));
            imageList3.Images.SetKeyName(3, StringTable.GetString(30518));
            imageList3.Images.SetKeyName(4, StringTable.GetString(30473));
            imageList3.Images.SetKeyName(5, StringTable.GetString(30494));
            imageList3.Images.SetKeyName(6, StringTable.GetString(30583));
            imageList3.Images.SetKeyName(7, StringTable.GetString(30530));
            imageList3.Images.SetKeyName(8, StringTable.GetString(30545));
            imageList3.Images.SetKeyName(9, StringTable.GetString(28837));
            imageList3.Images.SetKeyName(10, StringTable.GetString(28861));
            imageList3.Images.SetKeyName(11, StringTable.GetString(28808));
            imageList3.Images.SetKeyName(12, StringTable.GetString(28831));
            imageList3.Images.SetKeyName(13, StringTable.GetString(28912));
            imageList3.Images.SetKeyName(14, StringTable.GetString(28877));
            imageList3.Images.SetKeyName(15, StringTable.GetString(28710));
            imageList3.Images.SetKeyName(16, StringTable.GetString(28675));
            imageList3.Images.SetKeyName(17, StringTable.GetString(28693));
            imageList3.Images.SetKeyName(18, StringTable.GetString(28787));
            imageList3.Images.SetKeyName(19, StringTable.GetString(28746));
            imageList3.Images.SetKeyName(20, StringTable.GetString(29093));
            imageList3.Images.SetKeyName(21, StringTable.GetString(29113));
            imageList3.Images.SetKeyName(22, StringTable.GetString(29073));
            imageList3.Images.SetKeyName(23, StringTable.GetString(29156));
            imageList3.Images.SetKeyName(24, StringTable.GetString(29123));
            imageList3.Images.SetKeyName(25, StringTable.GetString(29136));
            imageList3.Images.SetKeyName(26, StringTable.GetString(28969));
            imageList3.Images.SetKeyName(27, StringTable.GetString(28982));
            imageList3.Images.SetKeyName(28, "");
            imageList3.Images.SetKeyName(29, "");
            // 
            // imageList4
            // 
            imageList4.ImageStream = ((System.Windows.Forms.ImageListStreamer) (resources.GetObject(StringTable.GetString(28935))));
            imageList4.TransparentColor = System.Drawing.Color.Transparent;
            imageList4.Images.SetKeyName(0, StringTable.GetString(28952));
            imageList4.Images.SetKeyName(1, StringTable.GetString(29030));
            // 
            // contextMenuStrip1
            // 
            contextMenuStrip1.Name = StringTable.GetString(29040);
            contextMenuStrip1.Size = new System.Drawing.Size(61, 4);
            // 
            // advToolStrip
            // 
            advToolStrip.AutoSize = false;
            advToolStrip.ClickThrough = true;
            advToolStrip.ImageScalingSize = new System.Drawing.Size(22, 22);
            advToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { driverComboBox, toolStripSeparator1, directionToolStripButton, dimensionToolStripButton, invisibleLinesToolStripButton, paperSizeToolStripButton, rebarHookToolStripButton, toolStripSeparator2, stairTreadTopToolStripButton, stairTreadRearEdgeToolStripButton, grindingDressingToolStripButton, topRightDirectionToolStripButton, toolStripSeparator3, stampToolStripButton, toolStripSeparator4, numbersToolStripButton, endLineToolStripButton, cutLineToolStripButton, toolStripSeparator5, toolStripSeparator6, modelDefinitionToolStripButton, toolStripSeparator7, startToolStripButton});
            advToolStrip.Location = new System.Drawing.Point(0, 0);
            advToolStrip.Name = StringTable.GetString(28998);
            advToolStrip.Size = new System.Drawing.Size(660, 28);
            advToolStrip.TabIndex = 11;
            advToolStrip.Text = StringTable.GetString(28998);
            // 
            // driverComboBox
            // 
            driverComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            driverComboBox.Items.AddRange(new object[] { StringTable.GetString(29011), StringTable.GetString(29022), StringTable.GetString(29356)});
            driverComboBox.Name = StringTable.GetString(29372);
            driverComboBox.Size = new System.Drawing.Size(115, 28);
            driverComboBox.ToolTipText = StringTable.GetString(29341);
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = StringTable.GetString(29385);
            toolStripSeparator1.Size = new System.Drawing.Size(6, 28);
            // 
            // directionToolStripButton
            // 
            directionToolStripButton.CheckOnClick = true;
            directionToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            directionToolStripButton.Image = ((System.Drawing.Image) (resources.GetObject(StringTable.GetString(29405))));
            directionToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            directionToolStripButton.Name = StringTable.GetString(29245);
            directionToolStripButton.Size = new System.Drawing.Size(26, 25);
            directionToolStripButton.Text = StringTable.GetString(29211);
            directionToolStripButton.ToolTipText = StringTable.GetString(29209);
            directionToolStripButton.CheckedChanged += new System.EventHandler(OnDirectionToolStripButtonCheckedChanged);
            directionToolStripButton.MouseDown += new System.Windows.Forms.MouseEventHandler(OnToolStripButtonMouseDown);
            // 
            // dimensionToolStripButton
            // 
            dimensionToolStripButton.CheckOnClick = true;
            dimensionToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            dimensionToolStripButton.Image = ((System.Drawing.Image) (resources.GetObject(StringTable.GetString(29254))));
            dimensionToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            dimensionToolStripButton.Name = StringTable.GetString(29604);
            dimensionToolStripButton.Size = new System.Drawing.Size(26, 25);
            dimensionToolStripButton.Text = StringTable.GetString(29568);
            dimensionToolStripButton.ToolTipText = StringTable.GetString(29574);
            dimensionToolStripButton.CheckedChanged += new System.EventHandler(OnDimensionToolStripButtonCheckedChanged);
            dimensionToolStripButton.MouseDown += new System.Windows.Forms.MouseEventHandler(OnToolStripButtonMouseDown);
            // 
            // invisibleLinesToolStripButton
            // 
            invisibleLinesToolStripButton.CheckOnClick = true;
            invisibleLinesToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            invisibleLinesToolStripButton.Image = ((System.Drawing.Image) (resources.GetObject(StringTable.GetString(29670))));
            invisibleLinesToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            invisibleLinesToolStripButton.Name = StringTable.GetString(29643);
            invisibleLinesToolStripButton.Size = new System.Drawing.Size(26, 25);
            invisibleLinesToolStripButton.Text = StringTable.GetString(29643);
            invisibleLinesToolStripButton.ToolTipText = StringTable.GetString(29478);
            invisibleLinesToolStripButton.CheckedChanged += new System.EventHandler(OnInvisibleLinesToolStripButtonCheckedChanged);
            invisibleLinesToolStripButton.MouseDown += new System.Windows.Forms.MouseEventHandler(OnToolStripButtonMouseDown);
            // 
            // paperSizeToolStripButton
            // 
            paperSizeToolStripButton.CheckOnClick = true;
            paperSizeToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            paperSizeToolStripButton.Image = ((System.Drawing.Image) (resources.GetObject(StringTable.GetString(29447))));
            paperSizeToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            paperSizeToolStripButton.Name = StringTable.GetString(29539);
            paperSizeToolStripButton.Size = new System.Drawing.Size(26, 25);
            paperSizeToolStripButton.Text = StringTable.GetString(29557);
            paperSizeToolStripButton.ToolTipText = StringTable.GetString(29563);
            paperSizeToolStripButton.CheckedChanged += new System.EventHandler(OnPaperSizeToolStripButtonCheckedChanged);
            paperSizeToolStripButton.MouseDown += new System.Windows.Forms.MouseEventHandler(OnToolStripButtonMouseDown);
            // 
            // rebarHookToolStripButton
            // 
            rebarHookToolStripButton.CheckOnClick = true;
            rebarHookToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            rebarHookToolStripButton.Image = ((System.Drawing.Image) (resources.GetObject(StringTable.GetString(29516))));
            rebarHookToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            rebarHookToolStripButton.Name = StringTable.GetString(31927);
            rebarHookToolStripButton.Size = new System.Drawing.Size(26, 25);
            rebarHookToolStripButton.Text = StringTable.GetString(31888);
            rebarHookToolStripButton.ToolTipText = StringTable.GetString(31893);
            rebarHookToolStripButton.CheckedChanged += new System.EventHandler(OnRebarHookToolStripButtonCheckedChanged);
            rebarHookToolStripButton.MouseDown += new System.Windows.Forms.MouseEventHandler(OnToolStripButtonMouseDown);
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = StringTable.GetString(31950);
            toolStripSeparator2.Size = new System.Drawing.Size(6, 28);
            // 
            // stairTreadTopToolStripButton
            // 
            stairTreadTopToolStripButton.CheckOnClick = true;
            stairTreadTopToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            stairTreadTopToolStripButton.Image = ((System.Drawing.Image) (resources.GetObject(StringTable.GetString(31778))));
            stairTreadTopToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            stairTreadTopToolStripButton.Name = StringTable.GetString(31749);
            stairTreadTopToolStripButton.Size = new System.Drawing.Size(26, 25);
            stairTreadTopToolStripButton.Text = StringTable.GetString(31846);
            stairTreadTopToolStripButton.ToolTipText = StringTable.GetString(31851);
            stairTreadTopToolStripButton.CheckedChanged += new System.EventHandler(OnStairTreadTopToolStripButtonCheckedChanged);
            stairTreadTopToolStripButton.MouseDown += new System.Windows.Forms.MouseEventHandler(OnToolStripButtonMouseDown);
            // 
            // stairTreadRearEdgeToolStripButton
            // 
            stairTreadRearEdgeToolStripButton.CheckOnClick = true;
            stairTreadRearEdgeToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            stairTreadRearEdgeToolStripButton.Image = ((System.Drawing.Image) (resources.GetObject(StringTable.GetString(32165))));
            stairTreadRearEdgeToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            stairTreadRearEdgeToolStripButton.Name = StringTable.GetString(32143);
            stairTreadRearEdgeToolStripButton.Size = new System.Drawing.Size(26, 25);
            stairTreadRearEdgeToolStripButton.Text = StringTable.GetString(32239);
            stairTreadRearEdgeToolStripButton.ToolTipText = StringTable.GetString(32236);
            stairTreadRearEdgeToolStripButton.CheckedChanged += new System.EventHandler(OnStairTreadRearEdgeToolStripButtonCheckedChanged);
            stairTreadRearEdgeToolStripButton.MouseDown += new System.Windows.Forms.MouseEventHandler(OnToolStripButtonMouseDown);
            // 
            // grindingDressingToolStripButton
            // 
            grindingDressingToolStripButton.CheckOnClick = true;
            grindingDressingToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            grindingDressingToolStripButton.Image = ((System.Drawing.Image) (resources.GetObject(StringTable.GetString(32045))));
            grindingDressingToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            grindingDressingToolStripButton.Name = StringTable.GetString(32014);
            grindingDressingToolStripButton.Size = new System.Drawing.Size(26, 25);
            grindingDressingToolStripButton.Text = StringTable.GetString(32101);
            grindingDressingToolStripButton.ToolTipText = StringTable.GetString(32107);
            grindingDressingToolStripButton.CheckedChanged += new System.EventHandler(OnGrindingDressingToolStripButtonCheckedChanged);
            grindingDressingToolStripButton.MouseDown += new System.Windows.Forms.MouseEventHandler(OnToolStripButtonMouseDown);
            // 
            // topRightDirectionToolStripButton
            // 
            topRightDirectionToolStripButton.CheckOnClick = true;
            topRightDirectionToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            topRightDirectionToolStripButton.Image = ((System.Drawing.Image) (resources.GetObject(StringTable.GetString(32419))));
            topRightDirectionToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            topRightDirectionToolStripButton.Name = StringTable.GetString(32446);
            topRightDirectionToolStripButton.Size = new System.Drawing.Size(26, 25);
            topRightDirectionToolStripButton.Text = StringTable.GetString(32407);
            topRightDirectionToolStripButton.ToolTipText = StringTable.GetString(32405);
            topRightDirectionToolStripButton.CheckedChanged += new System.EventHandler(OnTopRightDirectionToolStripButtonCheckedChanged);
            topRightDirectionToolStripButton.MouseDown += new System.Windows.Forms.MouseEventHandler(OnToolStripButtonMouseDown);
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = StringTable.GetString(32455);
            toolStripSeparator3.Size = new System.Drawing.Size(6, 28);
            // 
            // stampToolStripButton
            // 
            stampToolStripButton.CheckOnClick = true;
            stampToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            stampToolStripButton.Image = ((System.Drawing.Image) (resources.GetObject(StringTable.GetString(32475))));
            stampToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            stampToolStripButton.Name = StringTable.GetString(32259);
            stampToolStripButton.Size = new System.Drawing.Size(26, 25);
            stampToolStripButton.Text = StringTable.GetString(32353);
            stampToolStripButton.ToolTipText = StringTable.GetString(32358);
            stampToolStripButton.CheckedChanged += new System.EventHandler(OnStampToolStripButtonCheckedChanged);
            stampToolStripButton.MouseDown += new System.Windows.Forms.MouseEventHandler(OnToolStripButtonMouseDown);
            // 
            // toolStripSeparator4
            // 
            toolStripSeparator4.Name = StringTable.GetString(32345);
            toolStripSeparator4.Size = new System.Drawing.Size(6, 28);
            // 
            // numbersToolStripButton
            // 
            numbersToolStripButton.CheckOnClick = true;
            numbersToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            numbersToolStripButton.Image = ((System.Drawing.Image) (resources.GetObject(StringTable.GetString(32685))));
            numbersToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            numbersToolStripButton.Name = StringTable.GetString(32656);
            numbersToolStripButton.Size = new System.Drawing.Size(26, 25);
            numbersToolStripButton.Text = StringTable.GetString(32753);
            numbersToolStripButton.ToolTipText = StringTable.GetString(32758);
            numbersToolStripButton.CheckedChanged += new System.EventHandler(OnNumbersToolStripButtonCheckedChanged);
            numbersToolStripButton.MouseDown += new System.Windows.Forms.MouseEventHandler(OnToolStripButtonMouseDown);
            // 
            // endLineToolStripButton
            // 
            endLineToolStripButton.CheckOnClick = true;
            endLineToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            endLineToolStripButton.Image = ((System.Drawing.Image) (resources.GetObject(StringTable.GetString(32555))));
            endLineToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            endLineToolStripButton.Name = StringTable.GetString(32527);
            endLineToolStripButton.Size = new System.Drawing.Size(26, 25);
            endLineToolStripButton.Text = StringTable.GetString(32617);
            endLineToolStripButton.ToolTipText = StringTable.GetString(32622);
            endLineToolStripButton.CheckedChanged += new System.EventHandler(OnEndLineToolStripButtonCheckedChanged);
            endLineToolStripButton.MouseDown += new System.Windows.Forms.MouseEventHandler(OnToolStripButtonMouseDown);
            // 
            // cutLineToolStripButton
            // 
            cutLineToolStripButton.CheckOnClick = true;
            cutLineToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            cutLineToolStripButton.Image = ((System.Drawing.Image) (resources.GetObject(StringTable.GetString(32605))));
            cutLineToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            cutLineToolStripButton.Name = StringTable.GetString(30851);
            cutLineToolStripButton.Size = new System.Drawing.Size(26, 25);
            cutLineToolStripButton.Text = StringTable.GetString(32617);
            cutLineToolStripButton.ToolTipText = StringTable.GetString(24854);
            cutLineToolStripButton.CheckedChanged += new System.EventHandler(OnCutLineToolStripButtonCheckedChanged);
            cutLineToolStripButton.MouseDown += new System.Windows.Forms.MouseEventHandler(OnToolStripButtonMouseDown);
            // 
            // toolStripSeparator5
            // 
            toolStripSeparator5.Name = StringTable.GetString(30879);
            toolStripSeparator5.Size = new System.Drawing.Size(6, 28);
            // 
            // toolStripSeparator6
            // 
            toolStripSeparator6.Name = StringTable.GetString(30963);
            toolStripSeparator6.Size = new System.Drawing.Size(6, 28);
            // 
            // modelDefinitionToolStripButton
            // 
            modelDefinitionToolStripButton.CheckOnClick = true;
            modelDefinitionToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            modelDefinitionToolStripButton.Image = ((System.Drawing.Image) (resources.GetObject(StringTable.GetString(30919))));
            modelDefinitionToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            modelDefinitionToolStripButton.Name = StringTable.GetString(30755);
            modelDefinitionToolStripButton.Size = new System.Drawing.Size(26, 25);
            modelDefinitionToolStripButton.Text = StringTable.GetString(30773);
            modelDefinitionToolStripButton.ToolTipText = StringTable.GetString(30428);
            modelDefinitionToolStripButton.CheckedChanged += new System.EventHandler(OnModelDefinitionToolStripButtonCheckedChanged);
            modelDefinitionToolStripButton.MouseDown += new System.Windows.Forms.MouseEventHandler(OnToolStripButtonMouseDown);
            // 
            // toolStripSeparator7
            // 
            toolStripSeparator7.Name = StringTable.GetString(30724);
            toolStripSeparator7.Size = new System.Drawing.Size(6, 28);
            // 
            // startToolStripButton
            // 
            startToolStripButton.AutoSize = false;
            startToolStripButton.BackColor = System.Drawing.SystemColors.ButtonFace;
            startToolStripButton.CheckOnClick = true;
            startToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            startToolStripButton.Font = new System.Drawing.Font(StringTable.GetString(30744), 8.25F, System.Drawing.FontStyle.Bold);
            startToolStripButton.Image = ((System.Drawing.Image) (resources.GetObject(StringTable.GetString(30817))));
            startToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            startToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            startToolStripButton.Name = StringTable.GetString(30847);
            startToolStripButton.Size = new System.Drawing.Size(48, 26);
            startToolStripButton.Text = StringTable.GetString(30803);
            startToolStripButton.ToolTipText = StringTable.GetString(30804);
            startToolStripButton.CheckedChanged += new System.EventHandler(OnStartToolStripButtonCheckedChanged);
            startToolStripButton.Click += new System.EventHandler(OnStartToolStripButtonClick);
            startToolStripButton.MouseDown += new System.Windows.Forms.MouseEventHandler(OnStartToolStripButtonMouseDown);
            // 
            // button1
            // 
            button1.Location = new System.Drawing.Point(582, 2);
            button1.Name = StringTable.GetString(31149);
            button1.Size = new System.Drawing.Size(66, 23);
            button1.TabIndex = 13;
            button1.Text = StringTable.GetString(31162);
            button1.UseVisualStyleBackColor = true;
            button1.Click += new System.EventHandler(OnButton1Click);
            // 
            // MainForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(660, 49);
            this.Controls.Add(button1);
            this.Controls.Add(statusStripDrawings);
            this.Controls.Add(advToolStrip);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon) (resources.GetObject(StringTable.GetString(31104))));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(764, 88);
            this.Name = StringTable.GetString(31117);
            this.Text = StringTable.GetString(24766);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnMainFormFormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnMainFormFormClosed);
            this.Load += new System.EventHandler(this.OnMainFormLoad);
            statusStripDrawings.ResumeLayout(false);
            statusStripDrawings.PerformLayout();
            advToolStrip.ResumeLayout(false);
            advToolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion Windows Designer
        
        /// <summary>
        /// Designer container, released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Toolbar holding the scope combo box, all tool buttons and the start button. The
        /// right-click handlers hit-test its Items by Bounds.
        /// </summary>
        private ToolStripExtensions.ToolStripEx advToolStrip;
        private System.Windows.Forms.ToolStripButton topRightDirectionToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton directionToolStripButton;
        /// <summary>
        /// Start button with CheckOnClick; its Checked state acts as the run and stop switch
        /// through _stopRequested.
        /// </summary>
        private System.Windows.Forms.ToolStripButton startToolStripButton;
        private System.Windows.Forms.ToolStripButton cutLineToolStripButton;
        private System.Windows.Forms.ToolStripButton rebarHookToolStripButton;
        private System.Windows.Forms.ToolStripButton stampToolStripButton;
        
        /// <summary>
        /// The status bar.
        /// </summary>
        private System.Windows.Forms.StatusStrip statusStripDrawings;
        
        /// <summary>
        /// Text within status bar.
        /// </summary>
        private System.Windows.Forms.ToolStripStatusLabel statusLabelSetMessages;
        
        /// <summary>
        /// Tool images in pairs: index 2i is position i unchecked and 2i+1 is position i checked,
        /// for positions 0 to 13. Entries 28 and 29 are not used by any handler here.
        /// </summary>
        private System.Windows.Forms.ImageList imageList3;
        
        /// <summary>
        /// Two start button images: index 0 when unchecked, index 1 when checked.
        /// </summary>
        private System.Windows.Forms.ImageList imageList4;
        
        /// <summary>
        /// Fed only by SetPercentageToProgressBar, as a whole-number percentage.
        /// </summary>
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBarDrawings;
        
        private System.Windows.Forms.ToolStripButton stairTreadRearEdgeToolStripButton;
        
        private System.Windows.Forms.ToolStripButton endLineToolStripButton;
        
        private System.Windows.Forms.ToolStripButton paperSizeToolStripButton;
        
        private System.Windows.Forms.ToolStripButton dimensionToolStripButton;
        
        private System.Windows.Forms.ToolStripButton grindingDressingToolStripButton;
        
        /// <summary>
        /// Shared menu, cleared and refilled on every right-click by the start button and tool
        /// button handlers.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        
        /// <summary>
        /// Passed to UIHelp in the constructor.
        /// </summary>
        private System.Windows.Forms.HelpProvider mainFormHelpProvider;
        private System.Windows.Forms.ToolStripButton invisibleLinesToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripButton numbersToolStripButton;
        private System.Windows.Forms.ToolStripButton modelDefinitionToolStripButton;
        private System.Windows.Forms.ToolStripButton stairTreadTopToolStripButton;
        private System.Windows.Forms.Button button1;
        /// <summary>
        /// Drawing scope selector; its index is stored in settings and read at each start.
        /// </summary>
        private System.Windows.Forms.ToolStripComboBox driverComboBox;
    }
}
