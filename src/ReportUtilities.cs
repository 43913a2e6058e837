/*
 * Helpers that read drawing text settings and part report values through the Tekla Structures API.
 * GetPartReportValue chains the other two steps: it reads the my_name entry from a .datx file in
 * the model's attributes folder, then resolves that text against the part. LoadTextAttributes
 * stands alone and falls back to fixed defaults.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Tekla.Structures.Model;
using Tekla.Structures.Drawing;
using Tekla.Structures.Model.UI;
using Tekla.Structures;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Dialog;
using Tekla.Structures.Dialog.UIControls;
using DrawTools.Core;
using Part = Tekla.Structures.Model.Part;
using TextAttributes = Tekla.Structures.Drawing.Text.TextAttributes;

class ReportUtilities
{
    /// <summary>
    /// attr is always replaced. It gets the loaded file when the name is non-empty and loading
    /// succeeds, and otherwise new attributes with point placing and a sharpened frame. The return
    /// value tells the caller which of the two it got.
    /// </summary>
    public static bool LoadTextAttributes(ref TextAttributes attr, string attribute_file)
    {
        bool success = false;

        if (attribute_file.Length > 0)
        {
            attr = new TextAttributes();
            success = attr.LoadAttributes(attribute_file);
        }

        if (!success)
        {
            attr = new TextAttributes();
            attr.PreferredPlacing = PreferredTextPlacingTypes.PointPlacingType();
            attr.Frame.Type = FrameTypes.Sharpened;
        }

        return success;
    }

    /// <summary>
    /// Returns the text after id on the first line whose first space-separated word equals id. It
    /// returns empty when the model is not connected, the file is missing, no line matches, or the
    /// value is the word empty. For example, 'my_name Beam A' gives 'Beam A', while 'my_name  A'
    /// keeps an empty word and gives ' A'.
    /// </summary>
    public static string ReadModelFileValue(Model currentModel, string attribute_file, string id)
    {
        string returnString = string.Empty;

        if (!currentModel.GetConnectionStatus())
            return returnString;

        string modelPath = currentModel.GetInfo().ModelPath;
        if (modelPath[modelPath.Length - 1] != '\\')
            modelPath = modelPath + "\\";

        string filePath = modelPath + "attributes\\" + attribute_file;

        returnString = "";

        if (!System.IO.File.Exists(filePath))
            return returnString;

        StreamReader reader = new StreamReader(filePath);

        if (reader != null)
        {
            try
            {
                // Go through the file to find the wanted attribute
                bool searching = true;
                // searching is tested first, so once a match has closed the reader the loop ends
                // without calling Peek on it.
                while (searching && reader.Peek() > -1)
                {
                    string readLine = reader.ReadLine();

                    // Contains only filters lines; a line such as 'other_my_name x' passes here
                    // but fails the exact first-word check.
                    if (readLine.Contains(id))
                    {
                        string[] words = readLine.Split(new char[] { ' '});

                        if (words.Length >= 2)
                        {
                            // this must be true, if it is the correct id
                            if (words[0].Equals(id))
                            {
                                for (int w = 1; w < words.Length; w++)
                                {
                                    returnString = returnString + words[w];
                                    if (w < words.Length - 1)
                                        returnString = returnString + " ";
                                }
                                reader.Close();
                                searching = false;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Error catching procedure
                DrawTools.Core.Logger.GetInstance().AddException(ex.Message, LogItemInformationType.NOTHING);
            }
            finally
            {
                reader.Close();
            }        
        }

        if (returnString.Equals("empty"))
            returnString = string.Empty;

        return returnString;
    }

    /// <summary>
    /// Turns double quotes into spaces, trims, splits on separator, and looks up each trimmed piece
    /// as a report property. An empty result is replaced by the piece itself unless useIdentifier
    /// is true. With ',', 'NAME,PROFILE' where NAME is B1 and PROFILE is empty gives 'B1 PROFILE',
    /// or 'B1 ' with useIdentifier true.
    /// </summary>
    public static string GetReportProperties(Part current_part, string wanted_values, bool useIdentifier, char separator)
    {
        string returnString = string.Empty;
        if (current_part == null)
            return returnString;

        // Change possible " mark into empty space
        string separatedWanted = wanted_values.Replace('"', ' ');

        // Split by separator
        separatedWanted = separatedWanted.Trim();
        string[] wantedProps = separatedWanted.Split(new char[] { separator });

        for (int x = 0; x < wantedProps.Length; x++)
        {
            string fetched = wantedProps[x];
            string value = string.Empty;
            current_part.GetReportProperty(fetched.Trim(), ref value);
            if (value.Length == 0 && !useIdentifier)
                value = fetched; // This way you can use strings AND properties together...

            if (value.Length > 0)
            {
                returnString += value;
                if(x < wantedProps.Length -1)
                    returnString += " ";
            }
        }

        return returnString;
    }

    public static string GetPartReportValue(Model currentModel, Part part, string matchTo)
    {
        string returnString = string.Empty;

        if (currentModel != null)
            if (part != null)
                returnString = GetReportProperties(part, ReadModelFileValue(currentModel, matchTo + ".datx", "my_name"), false, '\u0001');

        return returnString;
    }
}
