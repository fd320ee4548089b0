/*
 * A named unit of measure that InvStockItem refers to through UnitId.
 */
namespace zaldeTia.Data.Tables.Inventory
{
    public class InvStockUnit
    {
        public int UnitId { get; set; }
        public string UnitName { get; set; } = string.Empty;
    }
}
