/*
 * A stock item linked by id to one unit and one category. Both navigations stay null unless
 * loaded.
 */
namespace zaldeTia.Data.Tables.Inventory
{
    public class InvStockItem
    {
        public int ItemId { get; set; }
        public string ItemName { get; set; } = string.Empty;
        public int UnitId { get; set; }
        public int CategoryId { get; set; }
        public InvStockUnit? InvStockUnit { get; set; }
        public InvStockCategory? InvStockCategory { get; set; }
    }
}
