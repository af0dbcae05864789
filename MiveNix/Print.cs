using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.IO;
using System.Text;

using DataController;
using Language;

namespace MiveNix
{
    class Print
    {
        #region Private Variables
        private PrintDocument printDoc = new PrintDocument();
        private PrintDialog printDialog = new PrintDialog();
        private Font printFont;
        private StreamReader streamToPrint;
        private StreamReader streamToPrintCopy;
        private short numberofcopies;
        private string docToPrint = null;
        private string docNameToPrint = null;
        #endregion
        #region Getters and Setters

        #endregion

        #region Public Methods

        public void Print_Document(DataManager dataManager)
        {
            this.DocNameToPrint = "Parameter List";
            this.DocToPrint = getParameterList(dataManager);
            this.printDocument();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds one text block per group: separator, group name, column headings, separator, then
        /// one line per item, in the order the data manager returns them.
        /// </summary>
        private String getParameterList(DataManager dataManager)
        {
            const String SEPARATOR_LINE	= "---------------------------------------------------------------------------\n";
            DataItem dataItem = null;
            String returnString = "";
            String groupName = "";
            String paramString = "";

            // Resets the iteration so a second print starts from the first item again.
            dataManager.ClearIndexes();
            while (dataManager.GetNextDataItem(ref dataItem))
            {
                if (dataItem != null)
                {
                    // A new header is written whenever the group changes, so items of one group
                    // split by others get repeated headers.
                    if (dataItem.Group != groupName)
                    {
                        String grpAddress = Language.LanguageContainer.Get_MiveNix_String("56");
                        String grpValue = Language.LanguageContainer.Get_MiveNix_String("57");
                        String grpParam = Language.LanguageContainer.Get_MiveNix_String("58");
                        paramString = String.Format("{0}{1}{2}\n", grpAddress.PadRight(10), grpValue.PadRight(35), grpParam);

                        returnString += SEPARATOR_LINE;
                        returnString += dataItem.Group + "\n";
                        returnString += paramString;
                        returnString += SEPARATOR_LINE;
                        groupName = dataItem.Group;
                    }

                    // Addresses are zero-padded to four digits, so 7 prints as 0007.
                    String paramAddr = dataItem.Address.ToString("D4");
                    String paramValue = "";
                    if (dataItem.Type == DataController.ModbusType.Enum16)
                    {
                        // For enum parameters the raw number is shown with its text, e.g. "3
                        // (Auto)".
                        enumElement current = dataItem.GetEnumByValue((int)dataItem.GetCurrentValue());
                        paramValue = dataItem.GetCurrentValue().ToString() + " (" + current.theText + ")";
                    }
                    else
                    {
                        paramValue = dataItem.GetCurrentValue().ToString();
                    }
                    String paramName = dataItem.Name;
                    paramString = String.Format("{0}{1}{2}\n", paramAddr.PadRight(10), paramValue.PadRight(35), paramName);
                    // Lines as long as the 76-character separator get a line break after 75
                    // characters so the rest continues on the next line.
                    if (paramString.Length >= SEPARATOR_LINE.Length)
                    {
                        returnString += paramString.Insert(SEPARATOR_LINE.Length-1, "\n");
                    }
                    else
                    {
                        returnString += paramString;
                    }
                }
            }
            // Guarantees a closing separator; an empty data manager yields a lone separator line.
            if (!returnString.EndsWith(SEPARATOR_LINE))
                returnString += SEPARATOR_LINE;
            return returnString;
        }

        #endregion

        #region Printng

        #region Accessor methods

        private String DocToPrint
        {
            set { docToPrint = value; }
        }

        private String DocNameToPrint
        {
            set { docNameToPrint = value; }
        }

        #endregion

        #region Printing specific methods

        private void printDocument() {

            printDoc.DocumentName = docNameToPrint;
            printDialog.AllowSelection = false;
            printDialog.AllowSomePages = false;
            printDialog.Document = printDoc;
            DialogResult result = printDialog.ShowDialog();

            if (result == DialogResult.OK)
            {
                try
                {
                    byte[] byteArray = Encoding.UTF8.GetBytes(docToPrint);
                    MemoryStream stream = new MemoryStream(byteArray);

                    // Set the StreamReaderClass to read the stream
                    streamToPrint = new StreamReader(stream);
                    // The same reader, rewound by the page handler before each later copy.
                    streamToPrintCopy = streamToPrint;
                    // Read before printing because the page handler counts copies down itself.
                    numberofcopies = printDoc.PrinterSettings.Copies;
                    try
                    {
                        // Set the Font-Type
                        printFont = new Font("Courier New", 10);

                        // Start Printing Process; the handler is removed first so that a later
                        // print on the same instance still draws each page once.
                        printDoc.PrintPage -= new PrintPageEventHandler(this.pd_PrintPage);
                        printDoc.PrintPage += new PrintPageEventHandler(this.pd_PrintPage);
                        printDoc.Print();
                    }
                    finally
                    {
                        // Close the StreamReader
                        streamToPrint.Close();
                        printFont.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while reading or printing is only shown to the user, not
                    // rethrown.
                    MessageBox.Show(ex.Message);
                }
            } 
        }

        /// <summary>
        /// Draws as many whole lines as fit between the margins, then says whether another page
        /// follows.
        /// </summary>
        private void pd_PrintPage(object sender, PrintPageEventArgs ev)
        {
            float linesPerPage = 0;
            float yPosition = 0;
            int count = 0;
            float leftMargin = ev.MarginBounds.Left;
            float topMargin = ev.MarginBounds.Top;
            string line = null;

            // Set Number of lines to print
            linesPerPage = ev.MarginBounds.Height / printFont.GetHeight(ev.Graphics);

            // Line-by-line print from the StreamReader    
            while (count < linesPerPage && ((line = streamToPrint.ReadLine()) != null))
            {
                yPosition = topMargin + (count * printFont.GetHeight(ev.Graphics));
                ev.Graphics.DrawString(line, printFont, Brushes.Black, leftMargin,
                   yPosition, new StringFormat());
                count++;
            }

            // If the length of the line of the document is more than 
            // the page size then the rest of the lines
            // that do not fit on this page will be printed in one more
            // printpage event as there will be two loops as specified
            if (line != null && streamToPrint.Peek() >= 0)
            {
                // The loop stops on count before reading, so another page follows only while
                // lines are left in the stream.
                ev.HasMorePages = true;
            }
                // The number of copies are set to the number of Print Pages that would be run
            else
            {
                // After the last page of one copy, either start another copy or finish.
                numberofcopies--;
                if (numberofcopies > 0)
                {
                    // Set the streamReader to starting position
                    streamToPrintCopy.BaseStream.Position = 0;
                    streamToPrintCopy.DiscardBufferedData();
                    streamToPrint = streamToPrintCopy;
                    // One more printPage event will be raised
                    ev.HasMorePages = true;
                }
                else
                {
                    ev.HasMorePages = false;
                }
            }
        }
        #endregion #region Printing specific methods

        #endregion #region Printing
    }
}
