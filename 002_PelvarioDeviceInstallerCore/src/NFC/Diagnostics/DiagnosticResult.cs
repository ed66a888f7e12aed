/*
 * Holds a titled group of test results. The abstract base starts with an empty result list, and
 * each TestResult records its parent, its name and a status that is NotStarted unless one is
 * given.
 */
using System.Collections.Generic;

namespace Pelvario.DeviceInstaller.Core.NFC.Diagnostics
{
    public abstract class DiagnosticResult
    {
        public virtual string Title { get; set; }
        public IEnumerable<TestResult> TestResults { get; set; }

        public DiagnosticResult()
        {
            TestResults = new List<TestResult>();
        }
    }

    public class TestResult
    {
        public string TestParent { get; set; }
        public string TestName { get; set; }
        public TestStatus Status { get; set; }

        public TestResult(string testParent, string testName, TestStatus status = TestStatus.NotStarted)
        {
            this.TestParent = testParent;
            this.TestName = testName;
            this.Status = status;
        }
    }
}
