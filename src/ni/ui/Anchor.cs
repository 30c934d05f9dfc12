/*
 * Places one UI element (what) relative to another (relative) by writing its absolute X/Y, width
 * or height, and when isLinked is set it also registers a CalcRule so the value can be recomputed
 * from its sources later. Each public Align* method pairs one horizontal helper (left, right or
 * cX) with one vertical helper (top, bottom or cY). Each helper first writes the current result
 * and then, if linked, attaches a rule whose delegate calls the same underscore-prefixed
 * calculation again. An Anchor instance (basis) picks which point of what lands on the target
 * point, by shifting it back by all or half of what's own width or height.
 */
using EditorFactories;
using ni.utils.calc;
using ni.utils.str;
using ni.ui.alignment;

namespace ni.ui
{
    /// <summary>
    /// The nine static instances are the only Anchors, since the constructor is private; they
    /// differ only in which corrector, if any, each axis uses.
    /// </summary>
    public sealed class Anchor
    {
        /// <summary>
        /// Receives the element being placed and returns the amount to add to its position on one
        /// axis; the shown correctors return zero or a negative value.
        /// </summary>
        public delegate float CorrectorDelegate(AlignmentHolder alignmentHolder);

        /// <summary>
        /// A null corrector means no shift on that axis, so the anchor point is the element's left
        /// edge (X) or top edge (Y).
        /// </summary>
        private CorrectorDelegate xCorrector;
        private CorrectorDelegate yCorrector;
        
        // ReSharper disable once InconsistentNaming
        public static readonly Anchor TOP = new Anchor
        (
            correctByHalfWidth,
            null
        );

        // ReSharper disable once InconsistentNaming
        public static readonly Anchor TOP_RIGHT = new Anchor
        (
            correctByWidth,
            null
        );

        // ReSharper disable once InconsistentNaming
        public static readonly Anchor RIGHT = new Anchor
        (
            correctByWidth,
            correctByHalfHeight
        );

        // ReSharper disable once InconsistentNaming
        public static readonly Anchor BOTTOM_RIGHT = new Anchor
        (
            correctByWidth,
            correctByHeight
        );

        // ReSharper disable once InconsistentNaming
        public static readonly Anchor BOTTOM = new Anchor
        (
            correctByHalfWidth,
            correctByHeight
        );

        // ReSharper disable once InconsistentNaming
        public static readonly Anchor BOTTOM_LEFT = new Anchor
        (
            null,
            correctByHeight
        );

        // ReSharper disable once InconsistentNaming
        public static readonly Anchor LEFT = new Anchor
        (
            null,
            correctByHalfHeight
        );

        // ReSharper disable once InconsistentNaming
        public static readonly Anchor TOP_LEFT = new Anchor
        (
            null,
            null
        );

        // ReSharper disable once InconsistentNaming
        public static readonly Anchor CENTER = new Anchor
        (
            correctByHalfWidth,
            correctByHalfHeight
        );

        private Anchor(CorrectorDelegate xCorrector, CorrectorDelegate yCorrector)
        {
            this.xCorrector = xCorrector;
            this.yCorrector = yCorrector;
        }

        /// <summary>
        /// With TOP, RIGHT or CENTER on an element 100 wide this returns -50 (half width) or -100
        /// (full width); with LEFT it returns 0.
        /// </summary>
        public float getOffsetX(AlignmentHolder alignmentHolder)
        {
            return xCorrector != null
                ? xCorrector(alignmentHolder)
                : 0;
        }

        /// <summary>
        /// Absolute Y is treated as the edge from which height extends, so BOTTOM anchors subtract
        /// the full height and LEFT, RIGHT and CENTER subtract half.
        /// </summary>
        public float getOffsetY(AlignmentHolder alignmentHolder)
        {
            return yCorrector != null
                ? yCorrector(alignmentHolder)
                : 0;
        }

        /// <summary>
        /// The sign is negative so that adding it to a target coordinate puts what's far edge, not
        /// its near edge, on that coordinate.
        /// </summary>
        private static float correctByWidth(AlignmentHolder alignmentHolder)
        {
            return -alignmentHolder.getWidthCalcVar().asFloat();
        }

        private static float correctByHalfWidth(AlignmentHolder alignmentHolder)
        {
            return -alignmentHolder.getWidthCalcVar().asFloat() / 2;
        }

        private static float correctByHeight(AlignmentHolder alignmentHolder)
        {
            return -alignmentHolder.getHeightCalcVar().asFloat();
        }

        private static float correctByHalfHeight(AlignmentHolder alignmentHolder)
        {
            return -alignmentHolder.getHeightCalcVar().asFloat() / 2;
        }


        /// <summary>
        /// Builds a rule that writes into targetVar and registers it on what, keyed by relative;
        /// callers must then add the source values and set delegateCalcFunction on the returned
        /// rule.
        /// </summary>
        public static CalcRule _createRule(AlignmentHolder what, AlignmentHolder relative, Str name, CalcVarFloat targetVar)
        {
            // Aligning an element to itself is rejected with a configuration exception; every
            // helper below repeats this check.
            if (what == relative)
                throw new ModuleConfigException("what == relative");

            var rule = new CalcRule(
                name,
                targetVar
            );

            what.addAlignmentRule(relative, rule);

            return rule;
        }

        //function for set coord center
        private static float _cX(AlignmentHolder what, AlignmentHolder relative, float offsetX, Anchor basis)
        {
            // Repeated here because this function also runs later from rule delegates, not only
            // through cX.
            if (what == relative)
                throw new ModuleConfigException("what == relative");

            var halfWidth = relative.getWidthCalcVar().asFloat() / 2;
            // Worked example: relative at X 100 with width 200 gives centerX 200; with offsetX 0,
            // basis CENTER and what 50 wide the result is 200 - 25 = 175, so what spans 175 to
            // 225.
            var centerX = relative.getAbsoluteX().asFloat() + halfWidth;

            // The basis correction reads what's current width, so a linked rule must list that
            // width as a source for the result to follow size changes.
            return centerX + offsetX + basis.getOffsetX(what);
        }

        // ReSharper disable once InconsistentNaming
        private static float _cY(AlignmentHolder what, AlignmentHolder relative, float offsetY, Anchor basis)
        {
            if (what == relative)
                throw new ModuleConfigException("what == relative");

            var halfHeight = relative.getHeightCalcVar().asFloat() / 2;
            var centerY = relative.getAbsoluteY().asFloat() + halfHeight;

            return centerY + offsetY + basis.getOffsetY(what);
        }

        //left
        private static float _left(AlignmentHolder what, AlignmentHolder relative, bool isLinked, float offsetX, Anchor basis)
        {
            if (what == relative)
                throw new ModuleConfigException("what == relative");

            // Only relative's left edge is used; with basis TOP_RIGHT and what 30 wide, relative
            // at X 40 and offsetX 10 gives 40 + 10 - 30 = 20, so what's right edge sits at 50.
            return relative.getAbsoluteX().asFloat() + offsetX + basis.getOffsetX(what);
        }

        //right
        private static float _right(AlignmentHolder what, AlignmentHolder relative, bool isLinked, float offsetX, Anchor basis)
        {
            if (what == relative)
                throw new ModuleConfigException("what == relative");

            var widthRelative = relative.getWidthCalcVar().asFloat();
            var leftXRelative = relative.getAbsoluteX().asFloat();
            // Worked example: relative at X 10 and 200 wide gives a right edge of 210; offsetX 5
            // and basis TOP_RIGHT with what 30 wide give 185, so what's right edge is at 215.
            var rightXRelative = leftXRelative + widthRelative;

            return rightXRelative + offsetX + basis.getOffsetX(what);
        }

        //top
        private static float _top(AlignmentHolder what, AlignmentHolder relative, bool isLinked, float offsetY, Anchor basis)
        {
            if (what == relative)
                throw new ModuleConfigException("what == relative");

            // Like _left, only relative's own top edge is read; relative's height plays no part.
            return relative.getAbsoluteY().asFloat() + offsetY + basis.getOffsetY(what);
        }

        //bottom
        private static float _bottom(AlignmentHolder what, AlignmentHolder relative, bool isLinked, float offsetY, Anchor basis)
        {
            if (what == relative)
                throw new ModuleConfigException("what == relative");

            var heightRelative = relative.getHeightCalcVar().asFloat();
            var topYRelative = relative.getAbsoluteY().asFloat();
            // Relative at Y 20 and 80 high gives a bottom edge of 100; with basis BOTTOM and what
            // 30 high the result is 70, so what's bottom edge meets relative's bottom edge.
            var bottomYRelative = topYRelative + heightRelative;

            return bottomYRelative + offsetY + basis.getOffsetY(what);
        }

        /// <summary>
        /// Sets what's X once, then optionally links it; the value is written before any rule is
        /// created, so it is correct even when isLinked is false.
        /// </summary>
        private static void cX(AlignmentHolder what, AlignmentHolder relative, bool isLinked, float offsetX, Anchor basis)
        {
            if (what == relative)
                throw new ModuleConfigException("what == relative");

            //set pos
            what.getAbsoluteX().setValue(
                _cX(what, relative, offsetX, basis)
            );

            //link pos
            if (isLinked)
            {
                // The rule targets what's absolute X, the same variable that was just written.
                CalcRule rule = _createRule(
                    what,
                    relative,
                    Str.Empty,
                    what.getAbsoluteX()
                );

                // These three sources are every value _cX reads: relative's X and width for the
                // center, and what's width for the basis correction.
                rule.addSourceValue(relative.getAbsoluteX(), false);
                rule.addSourceValue(relative.getWidthCalcVar(), false);
                rule.addSourceValue(what.getWidthCalcVar(), false);

                // The lambda captures the arguments, so later recalculation reuses this offset and
                // basis rather than new ones.
                rule.delegateCalcFunction = () => _cX(what, relative, offsetX, basis);
            }

            return;
        }

        private static void cY(AlignmentHolder what, AlignmentHolder relative, bool isLinked, float offsetY, Anchor basis)
        {
            if (what == relative)
                throw new ModuleConfigException("what == relative");

            //set pos
            what.getAbsoluteY().setValue(
                _cY(what, relative, offsetY, basis)
            );

            //link pos
            if (isLinked)
            {
                // Mirrors cX on the vertical axis, using heights in place of widths.
                CalcRule rule = _createRule(
                    what,
                    relative,
                    Str.Empty,
                    what.getAbsoluteY()
                );

                rule.addSourceValue(relative.getAbsoluteY(), false);
                rule.addSourceValue(relative.getHeightCalcVar(), false);
                // What's height is listed because basis.getOffsetY reads it inside _cY.
                rule.addSourceValue(what.getHeightCalcVar(), false);

                rule.delegateCalcFunction = () => _cY(what, relative, offsetY, basis);
            }

            return;
        }

        private static void left(AlignmentHolder what, AlignmentHolder relative, bool isLinked, float offsetX, Anchor basis)
        {
            if (what == relative)
                throw new ModuleConfigException("what == relative");

            //set pos
            what.getAbsoluteX().setValue(
                _left(what, relative, isLinked, offsetX, basis)
            );

            //link pos
            if (isLinked)
            {
                CalcRule rule = _createRule(
                    what,
                    relative,
                    Str.Empty,
                    what.getAbsoluteX()
                );

                // Relative's width is not a source here because _left reads only relative's X;
                // what's width is listed for the basis correction.
                rule.addSourceValue(relative.getAbsoluteX(), false);
                rule.addSourceValue(what.getWidthCalcVar(), false);

                rule.delegateCalcFunction = () => _left(what, relative, isLinked, offsetX, basis);
            }

            return;
        }

        private static void right(AlignmentHolder what, AlignmentHolder relative, bool isLinked, float offsetX, Anchor basis)
        {
            if (what == relative)
                throw new ModuleConfigException("what == relative");

            //set pos
            what.getAbsoluteX().setValue(
                _right(what, relative, isLinked, offsetX, basis)
            );

            //link pos
            if (isLinked)
            {
                CalcRule rule = _createRule(
                    what,
                    relative,
                    Str.Empty,
                    what.getAbsoluteX()
                );

                // Unlike left, relative's width is a source because the right edge depends on it.
                rule.addSourceValue(relative.getAbsoluteX(), false);
                rule.addSourceValue(relative.getWidthCalcVar(), false);
                rule.addSourceValue(what.getWidthCalcVar(), false);

                rule.delegateCalcFunction = () => _right(what, relative, isLinked, offsetX, basis);
            }

            return;
        }

        private static void top(AlignmentHolder what, AlignmentHolder relative, bool isLinked, float offsetY, Anchor basis)
        {
            if (what == relative)
                throw new ModuleConfigException("what == relative");

            //set pos
            what.getAbsoluteY().setValue(
                _top(what, relative, isLinked, offsetY, basis)
            );

            //link pos
            if (isLinked)
            {
                CalcRule rule = _createRule(
                    what,
                    relative,
                    Str.Empty,
                    what.getAbsoluteY()
                );

                // Relative's height is left out for the same reason as in left: only its top edge
                // matters.
                rule.addSourceValue(relative.getAbsoluteY(), false);
                rule.addSourceValue(what.getHeightCalcVar(), false);

                rule.delegateCalcFunction = () => _top(what, relative, isLinked, offsetY, basis);
            }

            return;
        }

        private static void bottom(AlignmentHolder what, AlignmentHolder relative, bool isLinked, float offsetY, Anchor basis)
        {
            if (what == relative)
                throw new ModuleConfigException("what == relative");

            //set pos
            what.getAbsoluteY().setValue(
                _bottom(what, relative, isLinked, offsetY, basis)
            );

            //link pos
            if (isLinked)
            {
                CalcRule rule = _createRule(
                    what,
                    relative,
                    Str.Empty,
                    what.getAbsoluteY()
                );

                rule.addSourceValue(relative.getAbsoluteY(), false);
                // Relative's height is a source because the bottom edge is relative's Y plus its
                // height.
                rule.addSourceValue(relative.getHeightCalcVar(), false);
                rule.addSourceValue(what.getHeightCalcVar(), false);

                rule.delegateCalcFunction = () => _bottom(what, relative, isLinked, offsetY, basis);
            }

            return;
        }

        /// <summary>
        /// Horizontal placement runs before vertical, and each axis checks what == relative and may
        /// register its own rule, so a linked call adds two rules.
        /// </summary>
        public static void AlignCenter(AlignmentHolder what, AlignmentHolder relative, bool isLinked, float offsetX, float offsetY, Anchor basis)
        {
            cX(what, relative, isLinked, offsetX, basis);
            cY(what, relative, isLinked, offsetY, basis);
            
            return;
        }

        /// <summary>
        /// Copies width then height; with isLinked each dimension gets its own rule.
        /// </summary>
        public static void sameSizeAs(AlignmentHolder what, AlignmentHolder relative, bool isLinked)
        {
            sameWidthAs(what, relative, isLinked);
            sameHeightAs(what, relative, isLinked);
        }

        /// <summary>
        /// Unlike the position helpers this takes no anchor or offset: what's width becomes exactly
        /// relative's current width.
        /// </summary>
        public static void sameWidthAs(AlignmentHolder what, AlignmentHolder relative, bool isLinked)
        {
            if (what == relative)
                throw new ModuleConfigException("what == relative");

            //set value
            what.getWidthCalcVar().setValue(relative.getWidthCalcVar().asFloat());

            //link rule
            if (isLinked)
            {
                // The rule targets what's width; no basis is involved, so relative's width is its
                // only source.
                CalcRule calcRuleWidth = _createRule(
                    what,
                    relative,
                    Str.Empty,
                    what.getWidthCalcVar()
                );
                
                // This is source index 0, which the delegate on the next line reads, so any source
                // added ahead of it would change what the rule returns.
                calcRuleWidth.addSourceValue(relative.getWidthCalcVar(), false);
                
                // ReSharper disable once ConvertClosureToMethodGroup
                calcRuleWidth.delegateCalcFunction = () => calcRuleWidth.getSourceValues()[0].getValue();
            }

            return;
        }

        public static void sameHeightAs(AlignmentHolder what, AlignmentHolder relative, bool isLinked)
        {
            if (what == relative)
                throw new ModuleConfigException("what == relative");

            //set value
            what.getHeightCalcVar().setValue(relative.getHeightCalcVar().asFloat());

            //link rule
            if (isLinked)
            {
                CalcRule calcRule = _createRule(
                    what,
                    relative,
                    Str.Empty,
                    what.getHeightCalcVar()
                );
                
                calcRule.addSourceValue(relative.getHeightCalcVar(), false);
                
                // ReSharper disable once ConvertClosureToMethodGroup
                calcRule.delegateCalcFunction = () => calcRule.getSourceValues()[0].getValue();
            }

            return;
        }

        /// <summary>
        /// Copies relative's top-left X and Y directly, with no anchor or offset, and links each
        /// axis with its own rule when asked.
        /// </summary>
        public static void samePosAs(AlignmentHolder what, AlignmentHolder relative, bool isLinked)
        {
            if (what == relative)
                throw new ModuleConfigException("what == relative");

            //set value
            what.getAbsoluteX().setValue(relative.getAbsoluteX().asFloat());
            // Y is written from relative's Y just after X, and neither depends on size, so no
            // width or height is read.
            what.getAbsoluteY().setValue(relative.getAbsoluteY().asFloat());

            //link rule
            if (isLinked)
            {
                // The shorter call form matches the multi-line one used elsewhere; each axis rule
                // reads only its single source at index 0.
                CalcRule calcRuleX = _createRule(what, relative, Str.Empty, what.getAbsoluteX());

                calcRuleX.addSourceValue(relative.getAbsoluteX(), false);

                // ReSharper disable once ConvertClosureToMethodGroup
                calcRuleX.delegateCalcFunction = () => calcRuleX.getSourceValues()[0].getValue();

                CalcRule calcRuleY = _createRule(what, relative, Str.Empty, what.getAbsoluteY());

                calcRuleY.addSourceValue(relative.getAbsoluteY(), false);

                // ReSharper disable once ConvertClosureToMethodGroup
                calcRuleY.delegateCalcFunction = () => calcRuleY.getSourceValues()[0].getValue();
            }
        }

        /// <summary>
        /// With basis TOP_LEFT and zero offsets, what's top-left corner is placed on relative's
        /// top-left corner.
        /// </summary>
        public static void AlignTopLeft(AlignmentHolder what, AlignmentHolder relative, bool isLinked, float offsetX, float offsetY, Anchor basis)
        {
            left(what, relative, isLinked, offsetX, basis);
            top(what, relative, isLinked, offsetY, basis);

            return;
        }

        public static void AlignTopRight(AlignmentHolder what, AlignmentHolder relative, bool isLinked, float offsetX, float offsetY, Anchor basis)
        {
            right(what, relative, isLinked, offsetX, basis);
            top(what, relative, isLinked, offsetY, basis);

            return;
        }

        public static void AlignBottomLeft(AlignmentHolder what, AlignmentHolder relative, bool isLinked, float offsetX, float offsetY, Anchor basis)
        {
            left(what, relative, isLinked, offsetX, basis);
            bottom(what, relative, isLinked, offsetY, basis);

            return;
        }

        /// <summary>
        /// With basis BOTTOM_RIGHT, what's bottom-right corner meets relative's bottom-right
        /// corner, moved by the offsets.
        /// </summary>
        public static void AlignBottomRight(AlignmentHolder what, AlignmentHolder relative, bool isLinked, float offsetX, float offsetY, Anchor basis)
        {
            right(what, relative, isLinked, offsetX, basis);
            bottom(what, relative, isLinked, offsetY, basis);

            return;
        }

        /// <summary>
        /// Centers horizontally on relative but aligns to its top edge; a linked call produces one
        /// X rule and one Y rule.
        /// </summary>
        public static void AlignCenterTop(AlignmentHolder what, AlignmentHolder relative, bool isLinked, float offsetX, float offsetY, Anchor basis)
        {
            cX(what, relative, isLinked, offsetX, basis);
            top(what, relative, isLinked, offsetY, basis);

            return;
        }

        public static void AlignCenterBottom(AlignmentHolder what, AlignmentHolder relative, bool isLinked, float offsetX, float offsetY, Anchor basis)
        {
            cX(what, relative, isLinked, offsetX, basis);
            bottom(what, relative, isLinked, offsetY, basis);

            return;
        }

        public static void AlignLeftCenter(AlignmentHolder what, AlignmentHolder relative, bool isLinked, float offsetX, float offsetY, Anchor basis)
        {
            left(what, relative, isLinked, offsetX, basis);
            cY(what, relative, isLinked, offsetY, basis);

            return;
        }

        public static void AlignRightCenter(AlignmentHolder what, AlignmentHolder relative, bool isLinked, float offsetX, float offsetY, Anchor basis)
        {
            right(what, relative, isLinked, offsetX, basis);
            cY(what, relative, isLinked, offsetY, basis);

            return;
        }
    }
}
