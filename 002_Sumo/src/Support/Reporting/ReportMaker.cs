/*
 * Builds an .xlsx report from an ExcelTemplate with the Open XML SDK. The constructor creates the
 * file, choosing a numbered name if the plain one fails, and attaches the template's styles part.
 * After that, CreateSheet adds worksheets, and AddDataToSheet fills them from a template sheet and
 * a SheetFillingInfo, placing images through AddImageToSheet. Finish saves and closes the package.
 * Sheet ids and picture ids are counters kept on the instance, so they keep rising across every
 * sheet of one report. Finish must be the last call, since it closes the document.
 */
using System;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Drawing;
using DocumentFormat.OpenXml.Drawing.Spreadsheet;
using DocumentFormat.OpenXml.Drawing;
using Sumo.Support.Logging;

namespace Sumo.Support.Reporting
{
    class ReportMaker
    {
        public string FileName { get; private set; }
        public Sheets Sheets { get; private set; }
        public SpreadsheetDocument SpreadsheetDocument { get; private set; }
        public WorkbookPart WorkbookPart { get; private set; }
        private UInt32Value _nextsheetid = 1;
        /// <summary>
        /// Drawing object ids start at 1025 and rise by one per image, so every picture in one
        /// report gets a distinct id across all sheets.
        /// </summary>
        private UInt32Value _nextpictureid = 1025;
        public ExcelTemplate Template { get; private set; }

        public ReportMaker(string filepath, ExcelTemplate template)
        {
            // Every ".xlsx" in the path is removed and one is appended, so "report" and
            // "report.xlsx" both give "report.xlsx", and numbered fallbacks become
            // "report(1).xlsx".
            filepath = filepath.Replace(".xlsx", "");
            string file = filepath + ".xlsx";
            Template = template;
            try
            {
                SpreadsheetDocument = SpreadsheetDocument.Create(file, SpreadsheetDocumentType.Workbook);
            }
            catch (Exception)
            {
                bool created = false;
                int trial = 0;
                // When the plain name cannot be created, names "(1)", "(2)" and so on are tried
                // until one succeeds; a missing folder or denied access ends the attempts with its exception.
                while (!created)
                {
                    try
                    {
                        trial++;
                        file = String.Format("{0}({1}).xlsx", filepath, trial);
                        SpreadsheetDocument = SpreadsheetDocument.Create(file, SpreadsheetDocumentType.Workbook);
                        created = true;
                    }
                    catch (Exception ex) when (!(ex is DirectoryNotFoundException || ex is UnauthorizedAccessException))
                    {
                    }
                }
            }
            FileName = file;
            WorkbookPart = SpreadsheetDocument.AddWorkbookPart();
            WorkbookPart.Workbook = new Workbook();
            Sheets = SpreadsheetDocument.WorkbookPart.Workbook.AppendChild(new Sheets());

            // Added once here, before any sheet exists, so every sheet in the report shares the
            // template's styles part.
            WorkbookPart.AddPart<WorkbookStylesPart>(Template.TemplateDocument.WorkbookPart.GetPartsOfType<WorkbookStylesPart>().First());
        }

        public Sheet CreateSheet(string name)
        {
            WorksheetPart wsp = WorkbookPart.AddNewPart<WorksheetPart>();
            wsp.Worksheet = new Worksheet();
            // Id is the relationship id linking the sheet entry to its worksheet part; SheetId
            // comes from the instance counter, so the first sheet gets 1.
            Sheet s = new Sheet() { Id = SpreadsheetDocument.WorkbookPart.GetIdOfPart(wsp), SheetId = this._nextsheetid, Name = name };
            _nextsheetid++;
            Sheets.Append(s);
            return s;
        }

        public SheetData GetSheetData(WorksheetPart worksheetPart)
        {
            // Adds an empty SheetData when the worksheet has none, so later Append calls always
            // have a target.
            SheetData sd = worksheetPart.Worksheet.GetFirstChild<SheetData>();
            if (sd == null)
            {
                sd = new SheetData();
                worksheetPart.Worksheet.AppendChild(sd);
            }
            return sd;
        }

        public WorksheetPart GetWorksheetPart(Sheet sheet)
        {
            return (WorksheetPart)SpreadsheetDocument.WorkbookPart.GetPartById(sheet.Id.Value);
        }

        /// <summary>
        /// Places a PNG at its pixel size, anchored to the top-left corner of the given zero-based
        /// cell. Images on the same sheet share one drawings part.
        /// </summary>
        public void AddImageToSheet(Sheet sheet, uint rowindex, uint columnindex, FillingImage image)
        {

            WorksheetPart wsp = GetWorksheetPart(sheet);
            // Called for its side effect: SheetData exists before the Drawing element is appended
            // below, which keeps sheetData ahead of drawing, as the worksheet schema orders them.
            SheetData sd = GetSheetData(wsp);
            DrawingsPart dp = wsp.DrawingsPart;
            bool newDrawing = dp == null;
            if (newDrawing)
                dp = wsp.AddNewPart<DrawingsPart>();
            // For a new drawings part, the image gets the same relationship id that the worksheet
            // uses for the drawings part. The Drawing element created below takes its id from the
            // image part, so it points at the drawings part.
            ImagePart imagePart = newDrawing ? dp.AddImagePart(ImagePartType.Png, wsp.GetIdOfPart(dp)) : dp.AddImagePart(ImagePartType.Png);
            // The image file must exist, or FileStream throws before anything is added to the
            // drawing.
            using (FileStream fs = new FileStream(image.FileName, FileMode.Open))
            {
                imagePart.FeedData(fs);
            }


            var nvdp = new DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualDrawingProperties { Id = _nextpictureid, Name = image.Name, Description = image.Description };
            _nextpictureid++;
            var picLocks = new DocumentFormat.OpenXml.Drawing.PictureLocks { NoChangeAspect = true, NoChangeArrowheads = true };
            var nvpdp = new DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualPictureDrawingProperties { PictureLocks = picLocks };
            var nvpp = new DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualPictureProperties()
            {
                NonVisualDrawingProperties = nvdp,
                NonVisualPictureDrawingProperties = nvpdp
            };

            var stretch = new Stretch() { FillRectangle = new FillRectangle() };

            var blipFill = new DocumentFormat.OpenXml.Drawing.Spreadsheet.BlipFill();
            var blip = new Blip()
            {
                Embed = dp.GetIdOfPart(imagePart),
                CompressionState = BlipCompressionValues.Print
            };
            blipFill.Append(blip, new SourceRectangle(), stretch);

            var t2d = new Transform2D();
            var offset = new Offset() { X = 0, Y = 0 };
            t2d.Offset = offset;
            var bi = new Bitmap(image.FileName);
            var extents = new Extents()
            {
                //width in emu's
                Cx = bi.Width * (long)((914400 / bi.HorizontalResolution)),
                Cy = bi.Height * (long)((914400 / bi.VerticalResolution))
            };
            bi.Dispose();
            t2d.Extents = extents;
            var sp = new DocumentFormat.OpenXml.Drawing.Spreadsheet.ShapeProperties()
            {
                BlackWhiteMode = BlackWhiteModeValues.Auto,
                Transform2D = t2d
            };
            sp.Append(new PresetGeometry() { Preset = ShapeTypeValues.Rectangle, AdjustValueList = new AdjustValueList() },
                        new NoFill());

            var picture = new DocumentFormat.OpenXml.Drawing.Spreadsheet.Picture()
            {
                NonVisualPictureProperties = nvpp,
                BlipFill = blipFill,
                ShapeProperties = sp
            };

            var pos = new DocumentFormat.OpenXml.Drawing.Spreadsheet.Position() { X = 0, Y = 0 };
            var ext = new Extent() { Cx = extents.Cx, Cy = extents.Cy };
            // A one-cell anchor fixes the top-left corner at the zero-based column and row with no
            // offset, and the size comes from Extent, so the picture keeps its size when cells are
            // resized.
            var anchor = new OneCellAnchor(new DocumentFormat.OpenXml.Drawing.Spreadsheet.FromMarker()
            {
                ColumnId = new ColumnId(columnindex.ToString()),
                RowId = new RowId(rowindex.ToString()),
                ColumnOffset = new ColumnOffset("0"),
                RowOffset = new RowOffset("0")
            },
                ext,
                picture,
                new ClientData());

            WorksheetDrawing worksheetDrawing = newDrawing ? new WorksheetDrawing() : dp.WorksheetDrawing;
            worksheetDrawing.Append(anchor);
            // An existing drawings part is already referenced by the worksheet, so only its XML
            // needs saving.
            if (!newDrawing)
            {
                worksheetDrawing.Save();
                return;
            }
            DocumentFormat.OpenXml.Spreadsheet.Drawing drawing = new DocumentFormat.OpenXml.Spreadsheet.Drawing();
            drawing.Id = dp.GetIdOfPart(imagePart);
            
            worksheetDrawing.Save(dp);
            
            wsp.Worksheet.Append(drawing);
        }

        public uint AddDataToSheet(Sheet sheet, uint startrowindex, string tempname, SheetFillingInfo filling)
        {
            ExcelConcretizedSheet sd = Template.TemplateSheets[tempname].Concretize(filling, startrowindex);
            
            WorksheetPart wsp = GetWorksheetPart(sheet);
            SheetData wsd;
            // Column widths are copied from the template only when the sheet has none yet, so the
            // first template used on a sheet decides them; they are appended before GetSheetData
            // runs, which keeps cols ahead of sheetData.
            if (wsp.Worksheet.GetFirstChild<Columns>() == null)
            {
                Columns cols = Template.TemplateSheets[tempname].OriginalSheet.Worksheet.GetFirstChild<Columns>();
                if (cols != null)
                    wsp.Worksheet.AppendChild((Columns)cols.Clone());
            }
            wsd = GetSheetData(wsp);
            foreach (var fimage in sd.Images)
            {
                // The image's Point supplies X as the column and Y as the row.
                AddImageToSheet(sheet, (uint)(fimage.Key.Y), (uint)(fimage.Key.X), fimage.Value);
            }

            foreach (Row r in sd.Rows)
                wsd.Append(r);
            // Returns the last row written, so the caller can start the next block below it.
            return sd.GetLastRow();
            
        }

        public void Finish()
        {
            // Saves the workbook XML, then Close writes the package to disk; the instance cannot
            // be used afterwards.
            WorkbookPart.Workbook.Save();
            SpreadsheetDocument.Close();
        }
    }
}
