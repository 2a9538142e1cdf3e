/*
 * Adds a menu button to the genetic distance section that turns an Excel genotype sheet into up to
 * three result sheets. Install builds the button once, with one toggle item per output; the last
 * two items appear only when the current company Id is in the matching licence table. Clicking the
 * button reads which items are checked and asks for a source and a destination .xlsx. It then
 * parses the first source sheet into SampleColumnInfo markers and SampleRow samples, writes each
 * checked output to a new workbook and opens it. Section must be set before Install runs.
 */
using Microsoft.Win32;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using Dornebex.Noah.Desktop;
using Dornebex.Noah.Desktop.Localization;
using Dornebex.Noah.Desktop.Tools;

namespace NoahGeneticDistancePlugin
{
    public class GeneticDistanceTools
    {
        /// <summary>
        /// Company Ids allowed to see the DegreeOfHomozygosity menu item; Install only checks the
        /// keys, so the string values serve as labels.
        /// </summary>
        public static Dictionary<Guid, string> AllowDegreeOfHomozygosityLicense = new Dictionary<Guid, string>
        {
            { new Guid("4b6b90a7-53a3-4340-9184-4a6180d25a23"), "Obvinia" },
            { new Guid("CB3E2932-396A-47BF-A19E-10E8D2971B8D"), "Elredex" },
        };

        /// <summary>
        /// The same check for the GenotypeToPhenotypeTranslator item; the two tables are
        /// independent, so either option can be granted alone.
        /// </summary>
        public static Dictionary<Guid, string> AllowGenotypeToPhenotypeTranslatorLicense = new Dictionary<Guid, string>
        {
            { new Guid("4b6b90a7-53a3-4340-9184-4a6180d25a23"), "Obvinia" },
            { new Guid("CB3E2932-396A-47BF-A19E-10E8D2971B8D"), "Elredex" },
        };

        /// <summary>
        /// Section whose top button bar receives the plugin button; Install dereferences it
        /// directly.
        /// </summary>
        public Dornebex.Noah.Desktop.Controls.ExperimentTasks.GeneticDistance.Section Section { get; set; }

        public void Install()
        {
            // Looking the button up by name keeps Install idempotent: a second call for the same
            // section finds the existing button and adds nothing, so that button keeps the click
            // handler of the instance that created it.
            Button btnPluginGeneticDistance = Section.ctrList.topButtons.Children.OfType<Button>().FirstOrDefault(x => x.Name == "btnPluginGeneticDistance");

            if (btnPluginGeneticDistance == null)
            {
                btnPluginGeneticDistance = new Button()
                {
                    Name = "btnPluginGeneticDistance",
                    Content = TranslationManager.GetString("GeneticDistanceTools.CalculateFromExcel", null, "GeneticDistancePlugin"),
                    Style = System.Windows.Application.Current.Resources["ButtonActionWithMenu"] as System.Windows.Style,
                    Margin = new System.Windows.Thickness(5, 0, 0, 0),
                };

                ContextMenu cMenu = new ContextMenu();

                // Every item starts checked, so by default every licensed output is produced, and
                // StaysOpenOnClick keeps the menu open while several items are toggled. The Tag is
                // the key that btnPluginGeneticDistance_Click switches on, so tags and case labels
                // must stay identical.
                MenuItem menuItem = new MenuItem()
                {
                    Header = TranslationManager.GetString("GeneticDistanceTools.GeneticDistance", null, "GeneticDistancePlugin"),
                    IsChecked = true,
                    StaysOpenOnClick = true,
                    Tag = "GeneticDistance",
                };
                menuItem.Click += ToogleIsChecked_Click;
                cMenu.Items.Add(menuItem);

                // The licence is checked only here, while the menu is built.
                if (AllowDegreeOfHomozygosityLicense.ContainsKey(Dornebex.Noah.Desktop.Global.Company.Id))
                {
                    menuItem = new MenuItem()
                    {
                        Header = TranslationManager.GetString("GeneticDistanceTools.DegreeOfHomozygosity", null, "GeneticDistancePlugin"),
                        IsChecked = true,
                        StaysOpenOnClick = true,
                        Tag = "DegreeOfHomozygosity",
                    };
                    menuItem.Click += ToogleIsChecked_Click;
                    cMenu.Items.Add(menuItem);
                }

                if (AllowGenotypeToPhenotypeTranslatorLicense.ContainsKey(Dornebex.Noah.Desktop.Global.Company.Id))
                {
                    menuItem = new MenuItem()
                    {
                        Header = TranslationManager.GetString("GeneticDistanceTools.GenotypeToPhenotypeTranslator", null, "GeneticDistancePlugin"),
                        IsChecked = true,
                        StaysOpenOnClick = true,
                        Tag = "GenotypeToPhenotypeTranslator",
                    };
                    menuItem.Click += ToogleIsChecked_Click;
                    cMenu.Items.Add(menuItem);
                }
                btnPluginGeneticDistance.ContextMenu = cMenu;

                btnPluginGeneticDistance.Click += btnPluginGeneticDistance_Click;
                Section.ctrList.topButtons.Children.Add(btnPluginGeneticDistance);
            }
        }

        /// <summary>
        /// Flips the check mark of the clicked item; the button click reads these flags later.
        /// Senders that are not MenuItems are ignored.
        /// </summary>
        private void ToogleIsChecked_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item != null)
            {
                item.IsChecked = !item.IsChecked;
            }
        }

        /// <summary>
        /// Runs the whole conversion: gather checked outputs, pick both files, parse the source,
        /// write the sheets, save and open. Failures inside the try are shown in a message box
        /// instead of propagating.
        /// </summary>
        private void btnPluginGeneticDistance_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            bool genetic_distance = false;
            bool degree_of_homozygosity = false;
            bool genotype_to_phenotype_translator = false;

            // Items without a string Tag, or with an unknown tag, are skipped, and unchecked items
            // leave their flag false.
            foreach (var item in (sender as Button).ContextMenu.Items)
            {
                MenuItem menu = item as MenuItem;
                if (menu != null && menu.IsChecked)
                {
                    string tag = menu.Tag as string;
                    if (tag != null)
                    {
                        switch (tag)
                        {
                            case "GeneticDistance":
                                genetic_distance = true;
                                break;
                            case "DegreeOfHomozygosity":
                                degree_of_homozygosity = true;
                                break;
                            case "GenotypeToPhenotypeTranslator":
                                genotype_to_phenotype_translator = true;
                                break;
                        }
                    }
                }
            }

            // With nothing checked, no dialog is shown.
            if (!genetic_distance && !degree_of_homozygosity && !genotype_to_phenotype_translator)
                return;

            var openFileDialog = new OpenFileDialog()
            {
                Filter = TranslationManager.GetString("Common.ExcelFile") + " *.xlsx|*.xlsx",
                InitialDirectory = Global.UserCurrentDirectory,
                Multiselect = false,
                ShowReadOnly = false,
                CheckFileExists = true,
                CheckPathExists = true,
                Title = TranslationManager.GetString("GeneticDistanceTools.OpenExcelTitle", null, "GeneticDistancePlugin")
            };

            bool? result = openFileDialog.ShowDialog();
            // A null result (no choice) counts as cancel as well as false.
            if (result != true)
                return;

            FileInfo sourceFileName = new FileInfo(openFileDialog.FileName);

            // Suggests the source name with "_Result" added in the source folder, e.g. "run.xlsx"
            // becomes "run_Result.xlsx".
            var saveFileDialog = new SaveFileDialog()
            {
                Filter = TranslationManager.GetString("Common.ExcelFile") + " *.xlsx|*.xlsx",
                InitialDirectory = sourceFileName.DirectoryName,
                CheckFileExists = false,
                CheckPathExists = true,
                Title = TranslationManager.GetString("GeneticDistanceTools.SaveExcelTitle", null, "GeneticDistancePlugin"),
                FileName = Path.GetFileNameWithoutExtension(sourceFileName.Name) + "_Result" + sourceFileName.Extension
            };
            result = saveFileDialog.ShowDialog();
            if (result != true)
                return;

            try
            {
                FileInfo destinationFileName = new FileInfo(saveFileDialog.FileName);
                // Deleting first makes the package start from an empty workbook instead of loading
                // the old file, so Worksheets.Add cannot collide with sheets already present. The
                // old file stays deleted even if the source later turns out invalid.
                if (destinationFileName.Exists)
                {
                    destinationFileName.Delete();
                }

                using (ExcelPackage excelSourcePackage = new ExcelPackage(sourceFileName))
                using (ExcelPackage excelDestinationPackage = new ExcelPackage(destinationFileName))
                {
                    ExcelWorkbook sourceWorkbook = excelSourcePackage.Workbook;
                    ExcelWorksheet sourceWorksheet1 = sourceWorkbook.Worksheets.FirstOrDefault();

                    // Scans columns 1 to 19 and, within each, rows 1 to 19 for a cell whose text
                    // is exactly "Sample_ID"; the first hit in the lowest column wins and both
                    // loops stop. Cells holding non-string values never match.
                    int rowSampleName = -1, columnSampleName = -1;
                    for (int col = 1; col < 20 && rowSampleName == -1; col++)
                    {
                        for (int row = 1; row < 20 && rowSampleName == -1; row++)
                        {
                            if (sourceWorksheet1.Cells[row, col].Value as string == "Sample_ID")
                            {
                                rowSampleName = row;
                                columnSampleName = col;
                            }
                        }
                    }
                    // Without the anchor, an error is shown and nothing is saved or opened.
                    if (rowSampleName == -1)
                    {
                        NoahMessageBox.Show(TranslationManager.GetString("GeneticDistanceTools.SourceExcelInvalidFormat", null, "GeneticDistancePlugin"), "Error");
                        return;
                    }

                    List<SampleColumnInfo> columns = new List<SampleColumnInfo>();
                    List<SampleRow> samples = new List<SampleRow>();

                    // Marker headers sit two rows above the Sample_ID cell, starting two columns
                    // to its right, and are read left to right until the first empty header.
                    // Example: Sample_ID at C5 gives headers from E3 onward.
                    int column = columnSampleName + 2;
                    while (true)
                    {
                        string columnName = sourceWorksheet1.Cells[rowSampleName - 2, column].Value as string;
                        if (string.IsNullOrEmpty(columnName))
                            break;

                        columns.Add(new SampleColumnInfo()
                        {
                            Name = columnName,
                            Column = column
                        });
                        column++;
                    }

                    // Sample rows follow directly below Sample_ID until the first row whose name
                    // cell is empty, so a blank row ends the list.
                    int rowSample = rowSampleName + 1;
                    while (true)
                    {
                        var samplename = sourceWorksheet1.Cells[rowSample, columnSampleName].Value?.ToString();
                        if (string.IsNullOrEmpty(samplename))
                            break;

                        SampleRow sample = new SampleRow()
                        {
                            Name = samplename,
                            Row = rowSample,
                        };
                        foreach (var marker in columns)
                        {
                            // Values are stored as trimmed text, empty for blank cells. A repeated
                            // header name makes Dictionary.Add throw, which the outer catch
                            // reports.
                            string value = (sourceWorksheet1.Cells[rowSample, marker.Column].Value?.ToString() ?? string.Empty).Trim();
                            sample.Values.Add(marker.Name, value);

                            // A marker column is flagged as soon as any sample, kept or dropped,
                            // has FAIL in it.
                            if (marker.HasFails == false && SampleRow.IsFail(value))
                            {
                                marker.HasFails = true;
                            }
                        }
                        // Samples with 20 % or more FAIL cells are left out of every output.
                        // Example: 10 markers with 2 FAIL give 0.2, which is not below 0.2, so the
                        // sample is skipped; 1 FAIL gives 0.1 and the sample is kept.
                        sample.CalculatePercentFail();
                        if (sample.PercentFail < 0.2)
                        {
                            samples.Add(sample);
                        }
                        rowSample++;
                    }

                    if (genetic_distance)
                    {
                        // Every entry in samples has already met this test, so rows holds the same
                        // samples in the same order.
                        var rows = samples.Where(x => x.PercentFail < 0.2);
                        // Only markers with no FAIL in any sample are written to this sheet.
                        var columnsWithoutFails = columns.Where(x => x.HasFails == false);

                        ExcelWorksheet destinationWorksheet1 = excelDestinationPackage.Workbook.Worksheets.Add("GeneticDistance");

                        // Each marker takes two adjacent output columns, one per allele.
                        int incrementColumn = 2;

                        // Row 1 holds the number of fail-free markers, the number of kept samples
                        // and the constant 1; headers go on row 3 and data starts on row 4.
                        destinationWorksheet1.Cells[1, 1].Value = columnsWithoutFails.Count();
                        destinationWorksheet1.Cells[1, 2].Value = samples.Count;
                        destinationWorksheet1.Cells[1, 3].Value = 1;

                        int rowHeader = 3;
                        int columnFirstMarker = 3;

                        destinationWorksheet1.Cells[rowHeader, 1].Value = "Ind";
                        destinationWorksheet1.Cells[rowHeader, 2].Value = "Pop";
                        int columnMarker = columnFirstMarker;
                        foreach (var marker in columnsWithoutFails)
                        {
                            destinationWorksheet1.Cells[rowHeader, columnMarker].Value = marker.Name;
                            columnMarker += incrementColumn;
                        }

                        int rowOutput = rowHeader + 1;
                        foreach (var sample in rows)
                        {
                            destinationWorksheet1.Cells[rowOutput, 1].Value = sample.Name;
                            // Every sample gets the same population label "a".
                            destinationWorksheet1.Cells[rowOutput, 2].Value = "a";

                            columnMarker = columnFirstMarker;
                            foreach (var marker in columnsWithoutFails)
                            {
                                // Genotypes are uppercased and stripped of spaces, then split: "a
                                // / t" becomes "A/T", giving alleles "A" and "T"; a single letter
                                // such as "C" fills both alleles; anything else, such as "AT" or
                                // empty, becomes "?" for both.
                                string value = sample.Values[marker.Name].ToUpper().Replace(" ", "");
                                string value2 = value;
                                if (value.Length == 3 && value[1] == '/')
                                {
                                    value2 = value.Substring(2, 1);
                                    value = value.Substring(0, 1);
                                }
                                else if (value.Length != 1)
                                {
                                    value = "?";
                                    value2 = "?";
                                }

                                // Allele 0 uses the first letter, written at columnMarker, and
                                // allele 1 the second, written at columnMarker + 1.
                                for (int allele = 0; allele < incrementColumn; allele++)
                                {
                                    int characterValue = 0;
                                    switch (allele)
                                    {
                                        default:
                                            characterValue = GetCharacterValue(value); break;
                                        case 1:
                                            characterValue = GetCharacterValue(value2); break;
                                    }
                                    destinationWorksheet1.Cells[rowOutput, columnMarker + allele].Value = characterValue;
                                }

                                columnMarker += incrementColumn;
                            }
                            rowOutput++;
                        }
                    }

                    // Uses every marker, including those with FAIL, but only the kept samples.
                    if (degree_of_homozygosity)
                    {
                        ExcelWorksheet destinationWorksheet2 = excelDestinationPackage.Workbook.Worksheets.Add("DegreeOfHomozygosity");

                        destinationWorksheet2.Cells[1, 1].Value = "Ind";
                        destinationWorksheet2.Cells[1, 2].Value = "%";

                        int col = 3;
                        foreach (var marker in columns)
                        {
                            destinationWorksheet2.Cells[1, col].Value = marker.Name;
                            col++;
                        }

                        int row = 2;
                        foreach (var sample in samples)
                        {
                            destinationWorksheet2.Cells[row, 1].Value = sample.Name;

                            col = 3;
                            foreach (var marker in columns)
                            {
                                // "Y" for any value containing a slash, "X" for a single
                                // character, "-" otherwise, including FAIL and empty cells.
                                // Example: "A/G" gives Y and "T" gives X.
                                string value = sample.Values[marker.Name]?.ToUpper()?.Replace(" ", "") ?? string.Empty;
                                string res = "-";
                                if (value.IndexOf('/') != -1)
                                {
                                    res = "Y";
                                }
                                else if (value.Length == 1)
                                {
                                    res = "X";
                                }
                                destinationWorksheet2.Cells[row, col].Value = res;
                                col++;
                            }

                            // Column B gets a live formula over the sample's marker cells: the Y
                            // count divided by the Y plus X count. Example: 3 Y and 1 X show 75.00
                            // %; a row with neither shows Excel's division-by-zero error.
                            var range = destinationWorksheet2.Cells[row, 3, row, col - 1].Address;
                            destinationWorksheet2.Cells[row, 2].Formula = $"=COUNTIF({range}, \"Y\") / (COUNTIF({range}, \"Y\") + COUNTIF({range}, \"X\"))";
                            destinationWorksheet2.Cells[row, 2].Style.Numberformat.Format = "#,##0.00 %";

                            row++;
                        }
                    }

                    if (genotype_to_phenotype_translator)
                    {
                        // The sheet is added even when no dictionary sheet exists; it then carries
                        // only the explanatory message.
                        ExcelWorksheet destinationWorksheet3 = excelDestinationPackage.Workbook.Worksheets.Add("GenotypeToPhenotypeTranslator");

                        if (sourceWorkbook.Worksheets.Count >= 2)
                        {
                            // In the worksheet at index 2, column 1 holds the marker name, columns
                            // 2 to 4 hold three genotypes and columns 5 to 7 their translations at
                            // the same offsets, read from row 2 until the first empty marker name.
                            int columnMarkerName = 1, columnFirstGenotype = 2, columnLastGenotype = 4, columnFirstPhenotype = 5;

                            ExcelWorksheet sourceWorksheet2 = sourceWorkbook.Worksheets[2];
                            Dictionary<string, GeneTraductor> dictionary = new Dictionary<string, GeneTraductor>();

                            int row = 2;
                            while (true)
                            {
                                var markerName = sourceWorksheet2.Cells[row, columnMarkerName].Value?.ToString().Trim();
                                if (string.IsNullOrEmpty(markerName))
                                    break;

                                GeneTraductor traductor = new GeneTraductor()
                                {
                                    Mark = markerName,
                                };
                                // A marker listed twice makes Add throw; the outer catch reports
                                // it and the result file is not saved.
                                dictionary.Add(markerName, traductor);

                                for (int c = 0; c <= columnLastGenotype - columnFirstGenotype; c++)
                                {
                                    // Keys are trimmed and stripped of spaces but not uppercased,
                                    // while sample genotypes are uppercased before lookup, so only
                                    // uppercase keys can match. Blank genotype cells are skipped,
                                    // and for a repeated genotype the first translation is kept.
                                    var value = sourceWorksheet2.Cells[row, columnFirstGenotype + c].Value?.ToString().Trim().Replace(" ", "");
                                    var traduction = sourceWorksheet2.Cells[row, columnFirstPhenotype + c].Value?.ToString().Trim();
                                    if (value != null && traductor.Value.ContainsKey(value) == false)
                                    {
                                        traductor.Value.Add(value, traduction);
                                    }
                                }

                                row++;
                            }

                            destinationWorksheet3.Cells[1, 1].Value = "Ind";
                            var col = 2;
                            // Headers and values cover every marker in source order, from column B
                            // onward.
                            foreach (var marker in columns)
                            {
                                destinationWorksheet3.Cells[1, col].Value = marker.Name;
                                col++;
                            }

                            int rowOutput = 2;
                            foreach (var sample in samples)
                            {
                                destinationWorksheet3.Cells[rowOutput, 1].Value = sample.Name;

                                col = 2;
                                foreach (var marker in columns)
                                {
                                    string value = "";
                                    // Outcomes: a blank genotype leaves the cell empty; a marker
                                    // missing from the dictionary gives "Column not found"; a
                                    // mapped genotype gives its translation; FAIL is copied as is;
                                    // any other genotype gets " ?" appended, e.g. "A/C ?".
                                    string genotype = sample.Values[marker.Name]?.ToUpper()?.Replace(" ", "") ?? string.Empty;
                                    if (string.IsNullOrEmpty(genotype) == false)
                                    {
                                        if (dictionary.ContainsKey(marker.Name))
                                        {
                                            var markerTraductor = dictionary[marker.Name];
                                            if (markerTraductor.Value.ContainsKey(genotype))
                                            {
                                                value = markerTraductor.Value[genotype];
                                            }
                                            else
                                            {
                                                if (SampleRow.IsFail(genotype))
                                                {
                                                    value = genotype;
                                                }
                                                else
                                                {
                                                    value = $"{genotype} ?";
                                                }
                                            }
                                        }
                                        else
                                        {
                                            value = "Column not found";
                                        }
                                    }
                                    destinationWorksheet3.Cells[rowOutput, col].Value = value;
                                    col++;
                                }

                                rowOutput++;
                            }
                        }
                        else
                        {
                            destinationWorksheet3.Cells[1, 1].Value = "Dictionary for values traduction not found in source sheet";
                        }
                    }

                    // Only the checked outputs exist as sheets here; the file is written now and
                    // opened in Excel after both packages are disposed.
                    excelDestinationPackage.Save();
                }

                ExcelUtilities.OpenExcelFile(destinationFileName.FullName);
            }
            catch (Exception ex)
            {
                NoahMessageBox.Show(ex.Message, "Error");
            }
        }

        /// <summary>
        /// Maps the four base letters to fixed numeric codes for the genetic distance sheet; "?"
        /// and any other text give 0.
        /// </summary>
        private int GetCharacterValue(string value)
        {
            switch (value)
            {
                case "A":
                    return 100;
                case "T":
                    return 120;
                case "C":
                    return 130;
                case "G":
                    return 140;
            }
            return 0;
        }
    }
}
