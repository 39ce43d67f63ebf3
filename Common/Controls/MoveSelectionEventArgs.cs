/*
 * Immutable event data holding the hit-test kind, the offset to move by and the bounds the
 * selection started from.
 */
using System;
using System.Drawing;

namespace Common.Controls
{
    public class MoveSelectionEventArgs : EventArgs
    {
        public MoveSelectionEventArgs(eHitTest hitTest, Point moveBy, Rectangle startBounds)
        {
            HitTest = hitTest;
            MoveBy = moveBy;
            StartBounds = startBounds;
        }

        public readonly eHitTest HitTest;
        public readonly Point MoveBy;
        public readonly Rectangle StartBounds;
    }
}
