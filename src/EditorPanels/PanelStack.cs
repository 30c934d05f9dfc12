/*
 * Stacks FoldablePanels top to bottom. Each added panel is placed at nextY, and nextY then drops
 * by that panel's current height. z starts at -0.1 and rises 0.01 per panel. For example, the
 * third panel (Count 2) sits at z -0.08. ClearPanels resets and deactivates every panel and
 * empties the list but leaves nextY unchanged. SetAllFolded passes its flag to each panel's
 * OnFoldChanged.
 */
using System.Collections.Generic;
using ni.ui;

namespace EditorPanels
{
    public class PanelStack : UIWindowBase
    {
        protected float nextY;
        protected List<FoldablePanel> panels = new List<FoldablePanel>();

        public virtual void Reset()
        {
            ClearPanels();
        }

        public virtual void ClearPanels()
        {
            foreach (FoldablePanel panel in panels)
            {
                panel.reset();
                panel.setActive(false);
            }

            panels.Clear();
        }

        public void AddPanel(FoldablePanel p_BaseComponentPanel)
        {
            p_BaseComponentPanel.transform.localPosition =
                new UnityEngine.Vector3(0, nextY, -0.1f + panels.Count * 0.01f);
            panels.Add(p_BaseComponentPanel);
            p_BaseComponentPanel.setActive(true);
            nextY -= p_BaseComponentPanel.GetHeight();
        }

        public virtual void SetAllFolded(bool p_forceCheckFolding = true)
        {
            foreach (FoldablePanel panel in panels)
            {
                panel.OnFoldChanged(p_forceCheckFolding);
            }
        }
    }
}
