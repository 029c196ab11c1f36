/*
 * Pairs a ProjectID with its ProjectName text; it has no behaviour.
 */
namespace ELLARIO.Domain.Entities
{
    /// <summary>
    /// 机型
    /// </summary>
    public class TBL_Project
    {
        public int ProjectID { get; set; }
        public string ProjectName { get; set; }
    }
}
