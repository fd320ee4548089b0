/*
 * Manages school students: it lists students that are not soft-deleted, creates one with an
 * optional photo and a current class mapping, edits one and can move it to another section of the
 * same class, and bulk-imports students from an Excel workbook. The import has two phases. Import
 * parses the first sheet into temp rows that share a batch GUID and records each row's validity
 * and errors. ImportPreview shows those rows and keeps a row summary in TempData, which
 * DownloadImportErrors later reads. ConfirmImport turns the valid rows into students with class
 * mappings and then deletes the batch. DownloadTemplate writes the layout Import expects: a note
 * row, then a header row, then data.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.AspNetCore.Mvc;
using zaldeTia.Data;
using Microsoft.EntityFrameworkCore;
using zaldeTia.Data.Tables.School;
using zaldeTia.ViewModels.School;
using DocumentFormat.OpenXml;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Text.Json;
using System.Globalization;

namespace zaldeTia.Controllers.School
{
    /// <summary>
    /// All actions read and write through the one injected context, so each SaveChangesAsync
    /// commits everything tracked on it up to that point in the request.
    /// </summary>
    public class SchStudentController : BaseSchoolController
    {
        private readonly ErpDbContext _context;
        public SchStudentController(ErpDbContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Filters out soft-deleted students, orders them by name and loads all of them for the
        /// view in one query.
        /// </summary>
        public async Task<IActionResult> Index()
        {
            return View(await _context.SchStudents.Where(x => !x.IsDeleted).OrderBy(x => x.StudentName).ToListAsync());
        }

        /// <summary>
        /// Preselects the active academic year with the latest StartDate; if no year is active,
        /// FirstOrDefault yields 0 and AcademicYearId stays 0.
        /// </summary>
        public IActionResult Create()
        {
            var vm = BuildStudentCreateVM();

            vm.AcademicYearId = _context.SchAcademicYears
                                    .Where(x => x.IsActive)
                                    .OrderByDescending(x => x.StartDate)
                                    .Select(x => x.AcademicYearId)
                                    .FirstOrDefault();

            return View(vm);
        }

        /// <summary>
        /// Checks run in a fixed order: duplicate RegnNo, then model validation, then photo
        /// extension. Each failure path refills the dropdown lists before re-rendering, because the
        /// lists are not posted back with the form.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(StudentCreateVM vm)
        {
            // 🔥 1. Duplicate Check FIRST (before anything else)
            bool exists = await _context.SchStudents
                .AnyAsync(x => x.RegnNo == vm.RegnNo && !x.IsDeleted);

            // Only non-deleted students count, so the RegnNo of a soft-deleted student can be used
            // again.
            if (exists)
            {
                TempData["Error"] = $"Registration No '{vm.RegnNo}' already exists.";

                // reload dropdowns
                vm.ClassSectionList = BuildStudentCreateVM().ClassSectionList;
                vm.AcademicYears = BuildStudentCreateVM().AcademicYears;

                return View(vm);
            }

            // 🔥 2. Normal validations
            if (!ModelState.IsValid)
            {
                vm.ClassSectionList = BuildStudentCreateVM().ClassSectionList;
                vm.AcademicYears = BuildStudentCreateVM().AcademicYears;
                return View(vm);
            }

            // 🔥 3. Photo Upload
            string? photoPath = null;

            // A zero-length upload is treated as no photo, and photoPath stays null.
            if (vm.Photo != null && vm.Photo.Length > 0)
            {
                // Only image files are kept: the folder is served as it is, so another extension
                // such as .html would be served as a page.
                if (!new[] { ".jpg", ".jpeg", ".png", ".gif" }.Contains(Path.GetExtension(vm.Photo.FileName).ToLowerInvariant()))
                {
                    TempData["Error"] = "Photo must be a .jpg, .jpeg, .png or .gif image.";
                    vm.ClassSectionList = BuildStudentCreateVM().ClassSectionList;
                    vm.AcademicYears = BuildStudentCreateVM().AcademicYears;
                    return View(vm);
                }

                // The folder is built from the process's current working directory, so where files
                // land depends on where the process was started.
                string uploadPath = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot/uploads/students");

                // CreateDirectory does nothing when the folder already exists, so this is safe to
                // run on every upload.
                Directory.CreateDirectory(uploadPath);

                // A GUID name means two uploads with the same file name never overwrite each
                // other; the extension checked above is kept.
                var fileName = Guid.NewGuid().ToString() + Path.GetExtension(vm.Photo.FileName);
                var filePath = Path.Combine(uploadPath, fileName);

                using (var stream = new FileStream(filePath, FileMode.Create))
                {
                    await vm.Photo.CopyToAsync(stream);
                    // The path is stored relative to wwwroot, with no leading slash.
                    photoPath = "uploads/students/" + fileName;
                }
            }

            // 🔥 4. Create Student
            var student = new SchStudent
            {
                RegnNo = vm.RegnNo,
                StudentName = vm.StudentName,
                DateOfBirth = vm.DateOfBirth,
                Gender = vm.Gender,
                BloodGroup = vm.BloodGroup,

                FatherName = vm.FatherName,
                FatherContact = vm.FatherContact,
                FatherOccupation = vm.FatherOccupation,

                MotherName = vm.MotherName,
                MotherContact = vm.MotherContact,
                MotherOccupation = vm.MotherOccupation,

                GuardianName = vm.GuardianName,
                GuardianContact = vm.GuardianContact,

                Address01 = vm.Address01,
                Address02 = vm.Address02,
                City = vm.City,
                Pincode = vm.Pincode,

                EmailId = vm.EmailId,
                AadhaarNo = vm.AadhaarNo,

                Religion = vm.Religion,
                Caste = vm.Caste,
                Category = vm.Category,
                SiblingDetails = vm.SiblingDetails,

                IsActive = true,
                IsDeleted = false,
                CreatedAt = DateTime.Now,
                UpdatedAt = DateTime.Now
            };

            _context.SchStudents.Add(student);
            // Saving here makes the database assign StudentId, which the mapping below needs. The
            // two saves are separate, so if the second one fails, the student stays saved without
            // a class mapping.
            await _context.SaveChangesAsync();

            // 🔥 5. Map Student → Class
            var studentClass = new SchStudentClass
            {
                StudentId = student.StudentId,
                AcademicYearId = vm.AcademicYearId,
                ClassSectionId = vm.ClassSectionId,
                IsCurrent = true,
                IsActive = true,
                CreatedAt = DateTime.Now
            };

            // The new mapping is marked current, and it uses the academic year and class-section
            // exactly as posted.
            _context.SchStudentClasses.Add(studentClass);
            await _context.SaveChangesAsync();

            // TempData survives the redirect, so Index can show the message.
            TempData["Success"] = "Student created successfully.";

            return RedirectToAction("Index");
        }

        [HttpGet]
        public async Task<IActionResult> Edit(int id)
        {
            // FindAsync does not filter on IsDeleted, so a soft-deleted student can be opened here
            // too.
            var s = await _context.SchStudents.FindAsync(id);
            if (s == null)
                return NotFound();

            // Include loads the class-section so its SectionId can fill the form. With no current
            // mapping, the ids default to 0 and SectionsOf(0) finds sections of class 0.
            var current = await _context.SchStudentClasses.Include(x => x.SchClassSection)
                .FirstOrDefaultAsync(x => x.StudentId == id && x.IsCurrent);

            return View(new StudentCreateVM
            {
                StudentId = s.StudentId, RegnNo = s.RegnNo ?? "", StudentName = s.StudentName ?? "",
                DateOfBirth = s.DateOfBirth, Gender = s.Gender, BloodGroup = s.BloodGroup,
                FatherName = s.FatherName, FatherContact = s.FatherContact, FatherOccupation = s.FatherOccupation,
                MotherName = s.MotherName, MotherContact = s.MotherContact, MotherOccupation = s.MotherOccupation,
                GuardianName = s.GuardianName, GuardianContact = s.GuardianContact,
                Address01 = s.Address01, Address02 = s.Address02, City = s.City, Pincode = s.Pincode,
                EmailId = s.EmailId, AadhaarNo = s.AadhaarNo, Religion = s.Religion, Caste = s.Caste,
                Category = s.Category, SiblingDetails = s.SiblingDetails, IsActive = s.IsActive,
                AcademicYearId = current?.AcademicYearId ?? 0,
                ClassSectionId = current?.ClassSectionId ?? 0,
                SectionId = current?.SchClassSection.SectionId ?? 0,
                ClassSectionList = BuildStudentCreateVM().ClassSectionList,
                SectionList = SectionsOf(current?.ClassSectionId ?? 0)
            });
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int id, StudentCreateVM vm)
        {
            // The route id must match the posted StudentId, or the request gets a 400 response
            // before anything is loaded.
            if (id != vm.StudentId)
                return BadRequest();

            if (!ModelState.IsValid)
            {
                // Only the class-section and section lists are rebuilt here; the section list
                // follows the posted ClassSectionId.
                vm.ClassSectionList = BuildStudentCreateVM().ClassSectionList;
                vm.SectionList = SectionsOf(vm.ClassSectionId);
                return View(vm);
            }

            var student = await _context.SchStudents.FindAsync(id);
            if (student == null)
                return NotFound();

            // 🔹 Update Student
            student.RegnNo = vm.RegnNo;
            student.StudentName = vm.StudentName;
            student.DateOfBirth = vm.DateOfBirth;
            student.Gender = vm.Gender;
            student.BloodGroup = vm.BloodGroup;

            student.FatherName = vm.FatherName;
            student.FatherContact = vm.FatherContact;
            student.FatherOccupation = vm.FatherOccupation;

            student.MotherName = vm.MotherName;
            student.MotherContact = vm.MotherContact;
            student.MotherOccupation = vm.MotherOccupation;

            student.GuardianName = vm.GuardianName;
            student.GuardianContact = vm.GuardianContact;

            student.Address01 = vm.Address01;
            student.Address02 = vm.Address02;
            student.City = vm.City;
            student.Pincode = vm.Pincode;

            student.EmailId = vm.EmailId;
            student.AadhaarNo = vm.AadhaarNo;

            student.Religion = vm.Religion;
            student.Caste = vm.Caste;
            student.Category = vm.Category;
            student.SiblingDetails = vm.SiblingDetails;

            student.IsActive = vm.IsActive;
            student.UpdatedAt = DateTime.Now;

            // 🔥 Update Class Mapping (important)
            var currentClass = await _context.SchStudentClasses
                .FirstOrDefaultAsync(x => x.StudentId == student.StudentId && x.IsCurrent);

            if (currentClass != null)
            {
                var currentClassSection = await _context.SchClassSections
                    .FirstOrDefaultAsync(x => x.ClassSectionId == currentClass.ClassSectionId);

                if (currentClassSection != null &&
                    currentClassSection.SectionId != vm.SectionId)
                {
                    var newClassSection = await _context.SchClassSections
                        .FirstOrDefaultAsync(x =>
                            x.ClassId == currentClassSection.ClassId &&
                            x.SectionId == vm.SectionId);

                    if (newClassSection != null)
                    {
                        // Deactivate old
                        currentClass.IsCurrent = false;

                        // Add new record
                        var newMapping = new SchStudentClass
                        {
                            StudentId = student.StudentId,
                            AcademicYearId = currentClass.AcademicYearId,
                            ClassSectionId = newClassSection.ClassSectionId,
                            IsCurrent = true,
                            CreatedAt = DateTime.Now
                        };

                        _context.SchStudentClasses.Add(newMapping);
                    }
                }
            }

            // One save commits both the student's fields and any change to the mapping.
            await _context.SaveChangesAsync();

            TempData["Success"] = "Student updated successfully.";

            return RedirectToAction("Index");
        }

        [HttpGet]
        public IActionResult Import()
        {
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Import(StudentImportVM vm)
        {
            // A missing or empty file sends the user back to Index with an error, before any
            // database or file work.
            if (vm.ExcelFile == null || vm.ExcelFile.Length == 0)
            {
                TempData["Error"] = "Please select a valid Excel file.";
                return RedirectToAction("Index");
            }

            // One GUID tags every temp row of this upload, so preview, confirm and cleanup work on
            // just this batch.
            var batchId = Guid.NewGuid();
            // The RegnNos of non-deleted students are loaded into an in-memory set. The loop adds
            // each row's RegnNo, so repeats inside the same file are caught too. For example, if a
            // file holds R1 twice and R1 is not in the database, the first row is valid and the
            // second gets "Duplicate RegnNo". A second blank RegnNo gets both "RegnNo required"
            // and "Duplicate RegnNo".
            var existingRegNos = _context.SchStudents
                .Where(x => !x.IsDeleted)
                .Select(x => x.RegnNo)
                .ToHashSet();

            using var stream = vm.ExcelFile.OpenReadStream();
            // The workbook is opened read-only, straight from the upload stream.
            using var document = SpreadsheetDocument.Open(stream, false);

            var workbookPart = document.WorkbookPart;
            // Only the first sheet in workbook order is read; First throws if the workbook has no
            // sheets.
            var sheet = workbookPart.Workbook.Sheets.Elements<Sheet>().First();
            var worksheetPart = (WorksheetPart)workbookPart.GetPartById(sheet.Id);
            var sheetData = worksheetPart.Worksheet.Elements<SheetData>().First();

            // -------- HEADER READ (FIXED ORDER) --------
            var headerRow = sheetData.Elements<Row>().Skip(1).First(); // skip NOTE row

            // Headers are keyed by the column number from each cell reference, so data cells match
            // their header by column and not by position. Cells missing from a sparse row
            // therefore do not shift the columns that follow.
            var headerMap = new Dictionary<int, string>();

            foreach (Cell cell in headerRow.Elements<Cell>())
            {
                var colIndex = GetColumnIndex(cell.CellReference);
                headerMap[colIndex] = GetCellValue(document, cell);
            }

            // -------- DATA ROWS --------
            var rows = sheetData.Elements<Row>().Skip(2);

            foreach (var row in rows)
            {
                var data = new Dictionary<string, string>();

                foreach (Cell cell in row.Elements<Cell>())
                {
                    var colIndex = GetColumnIndex(cell.CellReference);

                    // Cells in columns without a header are ignored. Header names are
                    // case-sensitive dictionary keys and must match the names read below exactly.
                    if (headerMap.TryGetValue(colIndex, out var headerName))
                    {
                        data[headerName] = GetCellValue(document, cell);
                    }
                }

                // A missing column reads as an empty string, so it fails the required checks
                // instead of throwing. Only these fields are read; the template's other columns
                // are ignored.
                var regNo = data.GetValueOrDefault("RegnNo") ?? "";
                var name = data.GetValueOrDefault("StudentName") ?? "";
                var gender = data.GetValueOrDefault("Gender") ?? "";
                var dateOfBirth = data.GetValueOrDefault("DateOfBirth") ?? "";
                var className = data.GetValueOrDefault("Class") ?? "";
                var section = data.GetValueOrDefault("Section") ?? "";
                var academicYear = data.GetValueOrDefault("AcademicYear") ?? "";
                var fatherContact = data.GetValueOrDefault("FatherContact") ?? "";
                var fatherName = data.GetValueOrDefault("FatherName") ?? "";
                var motherName = data.GetValueOrDefault("MotherName") ?? "";
                var guardianName = data.GetValueOrDefault("GuardianName") ?? "";
                var address = data.GetValueOrDefault("Address01") ?? "";
                var city = data.GetValueOrDefault("City") ?? "";
                var pincode = data.GetValueOrDefault("Pincode") ?? "";

                // Every failed rule is collected, so one row carries all its problems, joined with
                // ", " when saved.
                var errors = new List<string>();

                // -------- VALIDATIONS --------
                if (string.IsNullOrWhiteSpace(regNo))
                    errors.Add("RegnNo required");

                if (string.IsNullOrWhiteSpace(name))
                    errors.Add("StudentName required");

                if (string.IsNullOrWhiteSpace(gender))
                    errors.Add("Gender required");

                if (string.IsNullOrWhiteSpace(className))
                    errors.Add("Class required");

                if (string.IsNullOrWhiteSpace(section))
                    errors.Add("Section required");
                else if (!_context.SchClassSections.Any(x => x.SchClass.ClassName == className && x.SchSection.SectionName == section))
                    errors.Add("Class-Section not found");

                if (string.IsNullOrWhiteSpace(academicYear))
                    errors.Add("AcademicYear required");
                else if (!_context.SchAcademicYears.Any(x => x.AcademicYearName == academicYear))
                    errors.Add("AcademicYear not found");

                if (string.IsNullOrWhiteSpace(fatherContact))
                    errors.Add("Contact required");

                if (string.IsNullOrWhiteSpace(fatherName))
                    errors.Add("FatherName required");

                if (string.IsNullOrWhiteSpace(motherName))
                    errors.Add("MotherName required");

                if (string.IsNullOrWhiteSpace(guardianName))
                    errors.Add("GuardianName required");

                if (string.IsNullOrWhiteSpace(address))
                    errors.Add("Address required");

                if (string.IsNullOrWhiteSpace(city))
                    errors.Add("City required");

                if (string.IsNullOrWhiteSpace(pincode))
                    errors.Add("Pincode required");

                // The check runs before the add, so the first occurrence of a RegnNo passes and
                // later ones fail.
                if (existingRegNos.Contains(regNo))
                    errors.Add("Duplicate RegnNo");
                existingRegNos.Add(regNo);

                // -------- SAVE TEMP --------
                _context.SchStudentImportTemps.Add(new SchStudentImportTemp
                {
                    BatchId = batchId,
                    RegnNo = regNo,
                    StudentName = name,
                    Gender = gender,
                    DateOfBirth = DateTime.TryParseExact(dateOfBirth, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dob) ? dob : null,
                    ClassName = className,
                    SectionName = section,
                    AcademicYear = academicYear,
                    FatherContact = fatherContact,
                    FatherName = fatherName,
                    MotherName = motherName,
                    GuardianName = guardianName,
                    Address01 = address,
                    City = city,
                    Pincode = pincode,
                    IsValid = errors.Count == 0,
                    ErrorMessage = string.Join(", ", errors),
                    UserCreated = User.Identity?.Name
                });
            }
            // Rows with errors are saved too, so the preview can list them. All rows of the batch
            // are committed in this one call.
            await _context.SaveChangesAsync();
            
            return RedirectToAction("ImportPreview", new { batchId });
        }

        [HttpGet]
        public async Task<IActionResult> ImportPreview(Guid batchId)
        {
            // The batch is read in ImportTempId order; i is each row's position in that order, so
            // the first row gets RowNo 3.
            var data = await _context.SchStudentImportTemps
                    .Where(x => x.BatchId == batchId)
                    .OrderBy(x => x.ImportTempId)
                    .ToListAsync();

            ViewBag.BatchId = batchId;
            // Row numbers are the sheet's: the note and header rows come first.
            TempData["ImportPreview"] = JsonSerializer.Serialize(new StudentImportPreviewVM
            {
                Rows = data.Select((x, i) => new StudentImportPreviewRowVM
                    { RowNo = i + 3, RegnNo = x.RegnNo, Error = x.ErrorMessage ?? "", IsValid = x.IsValid }).ToList()
            });

            return View(data);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> ConfirmImport(Guid batchId)
        {
            // Validity was settled at Import time. The lookups below use First and throw if a
            // matching year, class or section no longer exists.
            var validRows = await _context.SchStudentImportTemps
                .Where(x => x.BatchId == batchId && x.IsValid)
                .ToListAsync();

            if (!validRows.Any())
            {
                TempData["Error"] = "No valid rows to import.";
                return RedirectToAction("Index");
            }

            int success = 0;

            foreach (var item in validRows)
            {
                // ---------------- MASTER LOOKUP ----------------
                var year = _context.SchAcademicYears
                            .First(x => x.AcademicYearName == item.AcademicYear);

                var cls = _context.SchClasses
                            .First(x => x.ClassName == item.ClassName);

                var sec = _context.SchSections
                            .First(x => x.SectionName == item.SectionName);

                // ---------------- STUDENT INSERT ----------------
                var student = new SchStudent
                {
                    RegnNo = item.RegnNo,
                    StudentName = item.StudentName,
                    Gender = item.Gender,
                    DateOfBirth = item.DateOfBirth,
                    FatherContact = item.FatherContact,
                    FatherName = item.FatherName,
                    MotherName = item.MotherName,
                    GuardianName = item.GuardianName,
                    Address01 = item.Address01,
                    City = item.City,
                    Pincode = item.Pincode,
                    IsActive = true,
                    CreatedAt = DateTime.Now,
                    UpdatedAt = DateTime.Now
                };

                _context.SchStudents.Add(student);
                // The student is saved first so that StudentId exists for the mapping.
                await _context.SaveChangesAsync();

                // ---------------- CLASS MAPPING ----------------
                var classSection = _context.SchClassSections
                        .First(x =>
                            x.ClassId == cls.ClassId &&
                            x.SectionId == sec.SectionId
                        );

                var map = new SchStudentClass
                {
                    StudentId = student.StudentId,
                    AcademicYearId = year.AcademicYearId,
                    ClassSectionId = classSection.ClassSectionId,
                    IsCurrent = true,
                    IsActive = true
                };

                _context.SchStudentClasses.Add(map);
                await _context.SaveChangesAsync();

                success++;
            }

            // -------- CLEAR TEMP --------
            _context.SchStudentImportTemps.Where(x => x.BatchId == batchId).ExecuteDelete();

            // success counts rows that got both a student and a mapping.
            TempData["Success"] = $"{success} students imported successfully.";

            return RedirectToAction("Index");
        }

        [HttpGet]
        public IActionResult DownloadImportErrors()
        {
            // Peek reads the summary without marking it for removal, so the download can be
            // repeated. This needs ImportPreview to have stored the summary earlier.
            var json = TempData.Peek("ImportPreview").ToString();

            var preview = JsonSerializer
                .Deserialize<StudentImportPreviewVM>(json);

            using var stream = new MemoryStream();

            // The whole workbook is built in memory. The using block must end before the bytes are
            // read, because disposing the document is what writes the package into the stream.
            using (var document = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook))
            {
                var workbookPart = document.AddWorkbookPart();
                workbookPart.Workbook = new Workbook();

                var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                worksheetPart.Worksheet = new Worksheet(new SheetData());

                var sheets = workbookPart.Workbook.AppendChild(new Sheets());

                // The sheet's Id is the relationship id of the worksheet part, which is what links
                // the sheet entry to its data.
                sheets.Append(new Sheet
                {
                    Id = workbookPart.GetIdOfPart(worksheetPart),
                    SheetId = 1,
                    Name = "Errors"
                });

                var sheetData = worksheetPart.Worksheet.GetFirstChild<SheetData>();

                // ---------- HEADER ----------
                var header = new Row(
                    new Cell
                    {
                        CellValue = new CellValue("RowNo"),
                        DataType = CellValues.String
                    },
                    new Cell
                    {
                        CellValue = new CellValue("RegnNo"),
                        DataType = CellValues.String
                    },
                    new Cell
                    {
                        CellValue = new CellValue("Error"),
                        DataType = CellValues.String
                    }
                );

                sheetData.Append(header);

                // ---------- ONLY INVALID ROWS ----------
                var invalidRows = preview.Rows.Where(x => !x.IsValid);

                foreach (var item in invalidRows)
                {
                    var row = new Row(
                        new Cell
                        {
                            CellValue = new CellValue(item.RowNo.ToString()),
                            DataType = CellValues.String
                        },
                        new Cell
                        {
                            CellValue = new CellValue(item.RegnNo),
                            DataType = CellValues.String
                        },
                        new Cell
                        {
                            CellValue = new CellValue(item.Error),
                            DataType = CellValues.String
                        }
                    );

                    sheetData.Append(row);
                }

                workbookPart.Workbook.Save();
            }

            stream.Position = 0;

            return File(
                stream.ToArray(),
                "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
                "StudentImportErrors.xlsx"
            );
        }

        /// <summary>
        /// Reads the leading letters as a base-26 number and stops at the first non-letter. For
        /// example, "AB12" gives A = 1, then 1 * 26 + 2 = 28. A null or blank reference gives -1.
        /// </summary>
        private static int GetColumnIndex(string cellReference)
        {
            if (string.IsNullOrWhiteSpace(cellReference))
                return -1;

            int columnIndex = 0;
            foreach (char c in cellReference)
            {
                if (!char.IsLetter(c)) break;

                columnIndex = columnIndex * 26 + (c - 'A' + 1);
            }

            return columnIndex;
        }

        /// <summary>
        /// For shared-string cells, the value is an index into the shared string table: "5" selects
        /// the sixth SharedStringItem, and that item's text is returned. Other values are returned
        /// as stored and are not trimmed, so stray spaces stay and take part in the exact name
        /// matches.
        /// </summary>
        private static string GetCellValue(SpreadsheetDocument doc, Cell cell)
        {
            if (cell.CellValue == null)
                return string.Empty;

            var value = cell.CellValue.InnerText;

            if (cell.DataType?.Value == CellValues.SharedString)
            {
                return doc.WorkbookPart.SharedStringTablePart.SharedStringTable
                    .Elements<SharedStringItem>()
                    .ElementAt(int.Parse(value))
                    .InnerText;
            }

            return value;
        }

        /// <summary>
        /// Reads the cell's whole InnerText, trims the result and accepts a null cell. With no
        /// shared string table, the raw index text is returned.
        /// </summary>
        private static string GetCellValue(WorkbookPart workbookPart, Cell cell)
        {
            if (cell == null)
                return string.Empty;

            string value = cell.InnerText;

            // 🔥 Handle Shared String (Text values)
            if (cell.DataType != null && cell.DataType.Value == CellValues.SharedString)
            {
                var sharedStringTable = workbookPart.SharedStringTablePart?.SharedStringTable;

                if (sharedStringTable != null)
                {
                    // ElementAt counts the table's child elements, and the index is parsed from
                    // the cell text.
                    value = sharedStringTable.ElementAt(int.Parse(value)).InnerText;
                }
            }

            return value.Trim();
        }

        // The sections of the class that the given class-section belongs to.
        private List<SelectListItem> SectionsOf(int classSectionId)
        {
            // Two queries: first the ClassId of the given class-section (0 if none is found), then
            // the active class-sections of that class. The item Value is SectionId, not
            // ClassSectionId, matching the vm.SectionId that the POST Edit compares.
            var classId = _context.SchClassSections.Where(x => x.ClassSectionId == classSectionId).Select(x => x.ClassId).FirstOrDefault();
            return _context.SchClassSections.Where(x => x.ClassId == classId && x.IsActive)
                .Select(x => new SelectListItem { Value = x.SectionId.ToString(), Text = x.SchSection.SectionName }).ToList();
        }

        // 🔹 Helper: Build Dropdown
        private StudentCreateVM BuildStudentCreateVM()
        {
            var vm = new StudentCreateVM();
            vm.AcademicYears = _context.SchAcademicYears
                .Where(x => x.IsActive)
                .OrderByDescending(x => x.StartDate)
                .Select(x => new SelectListItem
                {
                    Value = x.AcademicYearId.ToString(),
                    Text = x.AcademicYearName
                }).ToList();

            vm.ClassSectionList = _context.SchClassSections
                .Where(x => x.IsActive)
                .Select(x => new SelectListItem
                {
                    Value = x.ClassSectionId.ToString(),
                    Text = x.SchClass.ClassName + " - " + x.SchSection.SectionName
                }).ToList();

            return vm;
        }


        /// <summary>
        /// Import's Skip(1) and Skip(2) depend on this layout: the note row comes first, then the
        /// header row, and data starts at the third row.
        /// </summary>
        [HttpGet]
        public IActionResult DownloadTemplate()
        {
            using var stream = new MemoryStream();

            using (var document = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook, true))
            {
                var workbookPart = document.AddWorkbookPart();
                workbookPart.Workbook = new Workbook();

                // 🔥 Force Text Format for DOB (i.e. dd/MM/yyyy)
                var stylesPart = workbookPart.AddNewPart<WorkbookStylesPart>();

                // Custom number formats start at id 164, after the built-in ids, and "@" is the
                // text format. CellFormats are referenced by position: 0 is the default and 1 is
                // the text format.
                stylesPart.Stylesheet = new Stylesheet(
                    new NumberingFormats(
                        new NumberingFormat()
                        {
                            NumberFormatId = 164,   // Custom format id
                            FormatCode = "@"       // TEXT format
                        }
                    ),
                    new CellFormats(
                        new CellFormat(), // Default
                        new CellFormat()
                        {
                            NumberFormatId = 164,
                            ApplyNumberFormat = true
                        }
                    )
                );

                stylesPart.Stylesheet.Save();

                var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();

                var sheetData = new SheetData();

                worksheetPart.Worksheet = new Worksheet(sheetData);

                var sheets = workbookPart.Workbook.AppendChild(new Sheets());

                sheets.Append(new Sheet()
                {
                    Id = workbookPart.GetIdOfPart(worksheetPart),
                    SheetId = 1,
                    Name = "Students"
                });

                // The note row is the first row, the one Import skips before reading headers.
                var noteRow = new Row();
                noteRow.Append(
                    new Cell()
                    {
                        DataType = CellValues.String,
                        CellValue = new CellValue("NOTE:")
                    }
                );
                noteRow.Append(
                    new Cell()
                    {
                        DataType = CellValues.String,
                        CellValue = new CellValue("DateOfBirth must be entered as TEXT in dd/MM/yyyy format (e.g. 02/04/2002)")
                    }
                );

                sheetData.Append(noteRow);

                var headerRow = new Row();

                // Import reads only some of these names, and each must match the key it looks up
                // exactly.
                string[] headers =
                {
                    "RegnNo","StudentName","Gender","DateOfBirth",
                    "Class","Section","AcademicYear",
                    "FatherName","FatherContact","FatherOccupation",
                    "MotherName","MotherContact","MotherOccupation",
                    "GuardianName","GuardianContact",
                    "Address01","Address02","City","Pincode","OpDr","OpCr", "IsActive"
                };

                foreach (var header in headers)
                {
                    headerRow.Append(
                        new Cell()
                        {
                            DataType = CellValues.String,
                            CellValue = new CellValue(header),
                            StyleIndex = header == "DateOfBirth" ? 1U : 0U // apply TEXT format only to DOB column
                        }
                    );
                }

                sheetData.Append(headerRow);

                workbookPart.Workbook.Save();
            }

            stream.Position = 0;

            // The byte array is taken from the stream after the document has been disposed, so the
            // package is complete.
            return File(
                stream.ToArray(),
                "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
                "StudentImportTemplate.xlsx"
            );
        }
    }
}
