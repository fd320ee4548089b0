/*
 * A named stock category that InvStockItem refers to through CategoryId.
 */
namespace zaldeTia.Data.Tables.Inventory
{
    public class InvStockCategory
    {
        public int CategoryId { get; set; }
        public string CategoryName { get; set; } = string.Empty;
    }
}
