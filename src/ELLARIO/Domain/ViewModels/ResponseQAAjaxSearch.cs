/*
 * QA check result: one QAResultVM plus its station rows; both stay null until they are assigned.
 */
using System.Collections.Generic;

namespace ELLARIO.Domain.ViewModels
{
    /// <summary>
    /// QA检查结果
    /// </summary>
    public class ResponseQAAjaxSearch
    {
        public QAResultVM qaResultVM { get; set; }
        public List<QADataSearch> QADataSearchList { get; set; }
    }
}
