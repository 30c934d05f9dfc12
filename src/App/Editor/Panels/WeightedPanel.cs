/*
 * A base panel that carries a weight, 0.45 unless changed, and its own list of child weighted
 * panels. ComputeTotalWeight adds a panel's weight to the totals of all its children, recursively.
 * For example, a panel with two childless children gives 0.45 + 0.45 + 0.45 = 1.35.
 */
using System.Collections.Generic;
using ni.ui;

namespace App.Editor.Panels
{
    public class WeightedPanel : UIWindowBase
    {
        private List<WeightedPanel> _panels = new List<WeightedPanel>();
        protected float weight = 0.45f;

        public WeightedPanel() : base() { }

        protected override void onCreated() { }

        /// <summary>
        /// This list is separate from the UI child hierarchy. GetChildren returns the live list,
        /// not a copy.
        /// </summary>
        public void AddChild(WeightedPanel panel) => _panels.Add(panel);
        public List<WeightedPanel> GetChildren() => _panels;

        public float ComputeTotalWeight()
        {
            float result = weight;
            for (int i = 0; i < _panels.Count; i++) result += _panels[i].ComputeTotalWeight();
            return result;
        }

        public float GetWeight() => weight;

        public void SetWeight(float value) => weight = value;
    }
}
