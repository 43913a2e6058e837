using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace DrawTools.Core
{
    /// <summary>
    /// The log of a run: messages with the drawing and the tool they belong to, counted by kind,
    /// saved as a plain text file grouped by drawing and tool.
    /// </summary>
    public class Logger
    {
        private enum Kind { INFO, WARNING, ERROR, EXCEPTION };

        /// <summary>
        /// One message. Drawing and Tool hold the names active when it was added; they are never
        /// null, because activation maps null to empty.
        /// </summary>
        private class Item
        {
            public Kind Kind;
            public string Text;
            public string Drawing;
            public string Tool;
        }

        private static Logger instance;

        private readonly List<Item> items = new List<Item>();
        private string activeDrawing = string.Empty;
        private string activeTool = string.Empty;
        private DateTime started;
        /// <summary>
        /// MinValue, the default, means the log has not ended, and SaveToFile then leaves out the
        /// Finished line.
        /// </summary>
        private DateTime finished;

        /// <summary>
        /// Private, so the one log is reached only through GetInstance.
        /// </summary>
        private Logger()
        {
        }

        /// <summary>
        /// Gets the one log of the program.
        /// </summary>
        public static Logger GetInstance()
        {
            if (instance == null)
                instance = new Logger();
            return instance;
        }

        /// <summary>
        /// Sets the path of the model the run works on.
        /// </summary>
        public string ModelPath { private get; set; }

        /// <summary>
        /// Gets the number of errors since <see cref="Begin"/>.
        /// </summary>
        public int NumberErrors
        {
            // Each count scans all messages.
            get { return Count(Kind.ERROR); }
        }

        /// <summary>
        /// Gets the number of exceptions since <see cref="Begin"/>.
        /// </summary>
        public int NumberExceptions
        {
            get { return Count(Kind.EXCEPTION); }
        }

        /// <summary>
        /// Gets the number of warnings since <see cref="Begin"/>.
        /// </summary>
        public int NumberWarnings
        {
            get { return Count(Kind.WARNING); }
        }

        /// <summary>
        /// Starts a new log: all messages and counts are cleared.
        /// </summary>
        public void Begin()
        {
            items.Clear();
            activeDrawing = string.Empty;
            activeTool = string.Empty;
            started = DateTime.Now;
            finished = DateTime.MinValue;
        }

        /// <summary>
        /// Ends the log.
        /// </summary>
        public void End()
        {
            // DeactivateDrawing clears the tool too, so this order does not change the result.
            DeactivateTool();
            DeactivateDrawing();
            finished = DateTime.Now;
        }

        /// <summary>
        /// The following messages belong to the drawing.
        /// </summary>
        public void ActivateDrawing(string drawingName)
        {
            activeDrawing = drawingName ?? string.Empty;
            // Switching the drawing clears the tool, so a tool must be activated again for each
            // drawing.
            activeTool = string.Empty;
        }

        /// <summary>
        /// The following messages belong to no drawing.
        /// </summary>
        public void DeactivateDrawing()
        {
            activeDrawing = string.Empty;
            activeTool = string.Empty;
        }

        /// <summary>
        /// The following messages belong to the tool.
        /// </summary>
        public void ActivateTool(string toolName)
        {
            activeTool = toolName ?? string.Empty;
        }

        /// <summary>
        /// The following messages belong to no tool.
        /// </summary>
        public void DeactivateTool()
        {
            activeTool = string.Empty;
        }

        /// <summary>
        /// Adds a message.
        /// </summary>
        /// <param name="text">the message</param>
        /// <param name="informationType">the names (drawing, tool) appended to the message</param>
        /// <param name="withTime">true: the time is put in front of the message</param>
        public void AddInfo(string text, LogItemInformationType informationType, bool withTime)
        {
            // The time is in invariant 24-hour form, for example "14:05:09 " in front of the text.
            Add(Kind.INFO, (withTime ? DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture) + " " : string.Empty) + text, informationType);
        }

        /// <summary>
        /// Adds a warning.
        /// </summary>
        public void AddWarning(string text, LogItemInformationType informationType)
        {
            Add(Kind.WARNING, text, informationType);
        }

        /// <summary>
        /// Adds an error.
        /// </summary>
        public void AddError(string text, LogItemInformationType informationType)
        {
            Add(Kind.ERROR, text, informationType);
        }

        /// <summary>
        /// Adds an exception.
        /// </summary>
        public void AddException(string text, LogItemInformationType informationType)
        {
            Add(Kind.EXCEPTION, text, informationType);
        }

        /// <summary>
        /// Writes the log as a text file: the model, the times and the counts, then the messages
        /// grouped by drawing and, within a drawing, by tool.
        /// </summary>
        public void SaveToFile(string fileName)
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine("Model: " + ModelPath);
            text.AppendLine("Started: " + started.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            if (finished != DateTime.MinValue)
                text.AppendLine("Finished: " + finished.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            text.AppendLine(string.Format("Errors: {0}, exceptions: {1}, warnings: {2}", NumberErrors, NumberExceptions, NumberWarnings));

            // Drawings are listed in the order of their first message. The empty name collects
            // messages with no drawing and prints as "No drawing".
            List<string> drawings = new List<string>();
            foreach (Item item in items)
            {
                if (!drawings.Contains(item.Drawing))
                    drawings.Add(item.Drawing);
            }

            foreach (string drawing in drawings)
            {
                text.AppendLine();
                text.AppendLine(drawing.Length > 0 ? "Drawing: " + drawing : "No drawing");

                List<string> tools = new List<string>();
                foreach (Item item in items)
                {
                    if (item.Drawing == drawing && !tools.Contains(item.Tool))
                        tools.Add(item.Tool);
                }

                foreach (string tool in tools)
                {
                    string indent = "  ";
                    // Messages with no tool sit directly under the drawing heading with two
                    // spaces; messages with a tool get four.
                    if (tool.Length > 0)
                    {
                        text.AppendLine("  Tool: " + tool);
                        indent = "    ";
                    }

                    foreach (Item item in items)
                    {
                        if (item.Drawing == drawing && item.Tool == tool)
                            text.AppendLine(indent + item.Kind.ToString().PadRight(10) + item.Text);
                    }
                }
            }

            // An existing file is overwritten, and write errors reach the caller.
            File.WriteAllText(fileName, text.ToString());
        }

        private void Add(Kind kind, string text, LogItemInformationType informationType)
        {
            Item item = new Item();
            item.Kind = kind;
            // Names are taken when the message is added. For example, DRAWINGNAME with drawing
            // "A1" gives "text: A1".
            item.Text = text + Names(informationType);
            item.Drawing = activeDrawing;
            item.Tool = activeTool;
            items.Add(item);
        }

        private string Names(LogItemInformationType informationType)
        {
            switch (informationType)
            {
                case LogItemInformationType.DRAWINGNAME:
                    return ": " + activeDrawing;
                case LogItemInformationType.TOOLNAME:
                    return ": " + activeTool;
                case LogItemInformationType.DRAWINGANDTOOLNAME:
                    // Empty names still leave the separators, for example ": , ".
                    return ": " + activeDrawing + ", " + activeTool;
                default:
                    return string.Empty;
            }
        }

        private int Count(Kind kind)
        {
            int count = 0;
            foreach (Item item in items)
            {
                if (item.Kind == kind)
                    count++;
            }
            return count;
        }
    }
}
