/*
 * Station kinds, each carrying a Description attribute matching its name and an explicit,
 * non-contiguous number.
 */
using System.ComponentModel;

namespace ELLARIO.Services.Enums
{
    /// <summary>
    /// 站位类型
    /// </summary>
    public enum StationType
    {
        [Description("Test")]
        Test = 100,
        /// <summary>
        /// Test2 is 120, between Test and Assem.
        /// </summary>
        [Description("Test2")]
        Test2 = 120,
        [Description("Assem")]
        Assem = 200,
        [Description("QA")]
        QA = 300,

    }
}
