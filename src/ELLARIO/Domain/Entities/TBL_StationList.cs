/*
 * Has the same fields as TBL_Station plus ProjectID and StationDesc, so a station row is scoped to
 * one project.
 */
namespace ELLARIO.Domain.Entities
{
    /// <summary>
    /// 站位
    /// </summary>
    public class TBL_StationList
    {
        public int StationID { get; set; }
        public int ProjectID { get; set; }
        public string StationName { get; set; }
        public string StationType { get; set; }
        public string StationDesc { get; set; }
        public int ArtworkOrder { get; set; }
    }
}
