/*
 * A menu entry with title, link, icon and child entries, forming a tree.
 */
namespace zaldeTia.Models
{
    public class MenuNode
    {
        public string Title { get; set; }
        public string Url { get; set; }
        public string Icon { get; set; } = "circle-dot";
        public List<MenuNode> Children { get; set; } = new();

        public string? MinEdition { get; set; }
    }
}
