/*
 * Reads the first worksheet of an .xlsx workbook one row at a time, returning each row as a list
 * of cell text. ReadExcelFile opens the package and builds a forward-only reader over that sheet.
 * Each GetNextRow call then moves the reader to the next row element and turns its cells into
 * strings. It resolves shared strings and uses the letters of each cell reference to pad skipped
 * columns. The document, workbook part and reader are held between calls, so the order is
 * ReadExcelFile, any number of GetNextRow calls, then Close.
 */
using System;
using System.Collections.Generic;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

class ExcelReader
{
    SpreadsheetDocument _doc;
    WorksheetPart _sheet;
    WorkbookPart _workbookPart;
    /// <summary>
    /// A forward-only position in the sheet's XML; each GetNextRow call resumes from where the last
    /// one stopped.
    /// </summary>
    DocumentFormat.OpenXml.OpenXmlReader _reader;
    int RowInd;
    int NumCols;
    int TotalRows;


    int GetColIndex(String cr)
    {
        int ind;


        ind = ConvertColNameToNumber(GetColRef(cr));

        return ind;
    }

    /// <summary>
    /// Turns column letters into a 1-based number, reading right to left with each letter worth its
    /// character code minus 64, times a power of 26: for "AB", B gives 2*1 and A gives 1*26, so 28.
    /// An empty name gives 0, and the letters are taken as uppercase.
    /// </summary>
    int ConvertColNameToNumber(String cs)
    {
        int i, mult;
        int ret = 0;
        mult = 1;
        i = cs.Length - 1;
        if (i >= 0)
        {
            do
            {
                ret = ret + ((int)cs[i] - 64) * mult;
                mult = mult * 26;

                i--;
            } while (i >= 0);
        }

        return ret;


    }

    /// <summary>
    /// Returns the letters before the first non-letter, so "AB12" gives "AB"; GetNextRow uses this
    /// to find the column of a cell reference.
    /// </summary>
    String GetColRef(String s)
    {
        int i;

        i = 0;
        if (0 < s.Length)
        {
            while (true)
            {
                if (Char.IsLetter(s[i]) == false)
                    break;

                i++;

                if (i >= s.Length)
                    break;

            }
        }
        if (i >= s.Length)
            i = s.Length - 1;

        return s.Substring(0, i);


    }

    public void ReadExcelFile(String file)
    {
        WorkbookPart wbPart;
        WorksheetPart wsPart;
        List<Sheet> sheets = new List<Sheet>();


        // The document is opened read-only and stays open until Close.
        _doc = SpreadsheetDocument.Open(file, false);
        wbPart = _doc.WorkbookPart;

        _workbookPart = wbPart;

        sheets = new List<Sheet>();

        sheets.AddRange(_workbookPart.Workbook.Descendants<Sheet>());

        // Only the first sheet listed in the workbook is read; its Id is the relationship id that
        // locates the worksheet part.
        String rId = sheets[0].Id;

        wsPart = (WorksheetPart)(_doc.WorkbookPart.GetPartById(rId));
        _sheet = wsPart;

        _reader = DocumentFormat.OpenXml.OpenXmlReader.Create(wsPart);


    }

    /// <summary>
    /// Returns an empty list once the reader reaches the end. A cell left empty in the file reads
    /// as "" when a later cell of its row follows it, so each position matches its column.
    /// </summary>
    public List<string> GetNextRow()
    {


        List<string> ret = new List<string>();

        if (_reader.Read())
        {
            // advance to the next row
            if (_reader.EOF == false)
            {
                while (_reader.ElementType != typeof(Row))
                {
                    _reader.Read();
                    if (_reader.EOF)
                        break;

                }
            }

            if ((_reader.EOF == false) && (_reader.ElementType == typeof(Row)))
            {
                // Steps into the row's children; ReadNextSibling below then walks them until the
                // row ends.
                _reader.ReadFirstChild();

                do
                {
                    if (_reader.ElementType == typeof(Cell))
                    {
                        string inner;

                        Cell c = (Cell)_reader.LoadCurrentElement();

                        // if I read a string, then I need to look it up 
                        if ((c.DataType != null) && (c.DataType == CellValues.SharedString))
                        {
                            List<SharedStringItem> items =
                            new List<SharedStringItem>();
                            items.AddRange(_workbookPart.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>());

                            // For a shared-string cell, the value is an index into the workbook's
                            // shared string table.
                            int ssid = int.Parse(c.CellValue.InnerText);
                            SharedStringItem ssi = items[ssid];

                            inner = ssi.InnerText;
                        }
                        else
                        {
                            // A cell without a value element, such as a formatted empty one, reads as "".
                            inner = c.CellValue == null ? "" : c.CellValue.InnerText;
                        }

                        String cellref = c.CellReference;
                        int Ind =ConvertColNameToNumber( GetColRef(cellref));

                        // Pads with "" up to the cell's column so its text lands at index Ind - 1:
                        // after A1, a cell C1 adds one "" and then its text, giving three entries.
                        while (ret.Count < Ind - 1)
                            ret.Add("");
                        ret.Add(inner);

                    }
                } while (_reader.ReadNextSibling());
                
                RowInd++; 
            }
            else
                return new List<string>();

        }
        return ret;
    }


    public void Close()
    {
        // The reader is closed before the document it reads from is disposed.
        _reader.Close();
        _doc.Dispose();
    }
}
