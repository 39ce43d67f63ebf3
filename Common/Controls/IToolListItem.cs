/*
 * Contract for a tool list item with text, an attribute and a test of which container types accept
 * it.
 */
using System;

namespace Common.Controls
{
    public interface IToolListItem
    {
        String Text { get; set; }
        ToolListItemAttribute Attribute { get; set; }

        bool CanDroppedIntoContainer(Type container);
    }
}
