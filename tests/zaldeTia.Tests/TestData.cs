using zaldeTia.Data.Tables.School;

namespace zaldeTia.Tests;

/// <summary>Rows that a test stands on but does not test: written straight to the database.</summary>
public static class TestData
{
    /// <summary>The one academic year that the tests share (the latest active one).</summary>
    public static int Year(TestApp app) => app.Db(db =>
    {
        var year = db.SchAcademicYears.FirstOrDefault(y => y.AcademicYearName == "2026-27");
        if (year == null)
        {
            year = new SchAcademicYear { AcademicYearName = "2026-27", StartDate = new DateTime(2026, 4, 1), EndDate = new DateTime(2027, 3, 31), IsActive = true };
            db.SchAcademicYears.Add(year);
            db.SaveChanges();
        }
        return year.AcademicYearId;
    });

    /// <summary>A class "C-tag" with section "S-tag", and one student "Student tag" (RegnNo "R-tag") in it this year.</summary>
    public static SchStudent Student(TestApp app, string tag)
    {
        var yearId = Year(app);
        return app.Db(db =>
        {
            var classSection = new SchClassSection
            {
                SchClass = new SchClass { ClassName = "C-" + tag, IsActive = true },
                SchSection = new SchSection { SectionName = "S-" + tag, IsActive = true },
                IsActive = true
            };
            var student = new SchStudent { RegnNo = "R-" + tag, StudentName = "Student " + tag, FatherContact = "98" + tag, IsActive = true, CreatedAt = DateTime.Now };
            student.SchStudentClasses.Add(new SchStudentClass { SchClassSection = classSection, AcademicYearId = yearId, IsCurrent = true, CreatedAt = DateTime.Now });
            db.SchStudents.Add(student);
            db.SaveChanges();
            return student;
        });
    }
}
