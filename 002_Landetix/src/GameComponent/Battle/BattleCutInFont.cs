/*
 * Draws a TextMesh with an outline made of child TextMesh copies, each set at a fixed directional
 * offset and colored outlineColor. Setting text, outline type, offsets or color calls UpdateText,
 * which builds the children on first use and then copies the main mesh's text settings onto each
 * child. Changing the outline type deletes the children and builds them again. Because the
 * component also runs in edit mode, children are removed with DestroyImmediate, and leftover ones
 * under the object are cleared before a new set is built. Static helpers serve skill cut-ins: font
 * scale by name length, splitting a skill name from its bracketed tag, and filling combo count and
 * damage labels.
 */
namespace Landetix.GameComponent.Battle
{
    using UnityEngine;

    using System.Collections.Generic;
    using Landetix.Model.Battle;
    using Debug = global::Debug;

    [ExecuteInEditMode]
    [RequireComponent(typeof(TextMesh))]
    public class BattleCutInFont : GameBehaviour
    {
        /// <summary>
        /// Filled lazily by the TextMesh property.
        /// </summary>
        private TextMesh textMeshCache;

        [SerializeField]
        private Color outlineColor = new Color(0, 0, 0, 1.0f);
        [SerializeField]
        private OutLineType outLineType = OutLineType.None;

        /// <summary>
        /// Distance each outline child moves in x and y; it multiplies the unit direction tables.
        /// </summary>
        [SerializeField]
        private float outLineXYOffset = 0f;
        /// <summary>
        /// Local z given to every outline child, replacing the z of the direction tables.
        /// </summary>
        [SerializeField]
        private float outLineZOffset = 0f;

        /// <summary>
        /// When true, assigning Text refreshes the outlines even if the text is unchanged.
        /// </summary>
        private bool isForceUpadteTextOnSetText = false;

        #region getter, setter
        private TextMesh TextMesh
        {
            get
            {
                if (textMeshCache == null)
                {
                    textMeshCache = gameObject.GetComponent<TextMesh>();
                }
                return textMeshCache;
            }
        }

        public float CharacterSize
        {
            get
            {
                return TextMesh.characterSize;
            }
            set
            {
                TextMesh.characterSize = value;
                if (outLineXYOffset != value)
                {
                    UpdateText();
                }
            }
        }

        public OutLineType LineType
        {
            get
            {
                return outLineType;
            }
            set
            {
                // Children are deleted first because CreateOutLines returns early while a list
                // exists.
                if (outLineType != value)
                {
                    outLineType = value;

                    DeleteOutLines();
                    CreateOutLines();
                    UpdateText();
                }
            }
        }

        public float OutLineXYOffset
        {
            get
            {
                return outLineXYOffset;
            }
            set
            {
                if (outLineXYOffset != value)
                {
                    outLineXYOffset = value;

                    UpdateText();
                }
            }
        }

        public float OutLineZOffset
        {
            get
            {
                return outLineZOffset;
            }
            set
            {
                if (outLineZOffset != value)
                {
                    outLineZOffset = value;

                    UpdateText();
                }
            }
        }

        public Color OutLineColor
        {
            get
            {
                return outlineColor;
            }
            set
            {
                if (outlineColor != value)
                {
                    outlineColor = value;

                    UpdateText();
                }
            }
        }

        /// <summary>
        /// Unchanged text skips the outline refresh unless IsForceUpdateTextOnSetText is set.
        /// </summary>
        public string Text
        {
            get
            {
                return TextMesh.text;
            }
            set
            {
                if (TextMesh.text != value)
                {
                    TextMesh.text = value;

                    UpdateText();
                }
                else if (IsForceUpdateTextOnSetText)
                {
                    UpdateText();
                }
            }
        }

        public bool IsForceUpdateTextOnSetText
        {
            get
            {
                return isForceUpadteTextOnSetText;
            }
            set
            {
                isForceUpadteTextOnSetText = value;
            }
        }
        #endregion

        /// <summary>
        /// Affects only existing outline children; children created later copy the main renderer's
        /// material instead.
        /// </summary>
        public void UpdateOutLineMaterial(Material material)
        {
            if (outLines != null)
            {
                foreach (var t in outLines)
                {
                    t.GetComponent<Renderer>().sharedMaterial = material;
                }
            }
        }

        #region static

        public const int skillNameMinLength = 1;
        public const int skillNameMaxLength = 10;
        /// <summary>
        /// Unit directions for each outline type; UpdateOutLineParams always overwrites their z of
        /// 1 with outLineZOffset.
        /// </summary>
        private static readonly Vector3[] offsetsDir4 =
        {
            new Vector3(0, 1.0f, 1),
            new Vector3(0, -1.0f, 1),
            new Vector3(1.0f, 0, 1),
            new Vector3(-1.0f, 0, 1)
        };
        private static readonly Vector3[] offsetsDir4Diagonal =
        {
            new Vector3(1.0f, 1.0f, 1),
            new Vector3(1.0f, -1.0f, 1),
            new Vector3(-1.0f, 1.0f, 1),
            new Vector3(-1.0f, -1.0f, 1),
        };
        private static readonly Vector3[] offsetsDir8 =
        {
            new Vector3(-1.0f, 1.0f, 1),
            new Vector3(0, 1.0f, 1),
            new Vector3(1.0f, 1.0f, 1),

            new Vector3(-1.0f, 0, 1),
            new Vector3(1.0f, 0, 1),

            new Vector3(-1.0f, -1.0f, 1),
            new Vector3(0, -1.0f, 1),
            new Vector3(1.0f, -1.0f, 1),
        };

        /// <summary>
        /// Shrinks long names. Super-skill names scale from 1.0 at 4 characters to 0.425 at 10,
        /// other names from 1.0 at 7 to 0.625 at 10, and lengths outside the range are clamped.
        /// Example: a normal name of 8 characters gives rate 1/3 and scale 0.875. A null or empty
        /// name gives 1.0.
        /// </summary>
        public static float GetFontScale(string skillName, bool isSuperSkill)
        {
            if (string.IsNullOrEmpty(skillName))
            {
                return 1.0f;
            }

            if (isSuperSkill)
            {
                return GetScaleByStringLength(skillName.Length, 4, 1.0f, skillNameMaxLength, 0.425f);
            }
            else
            {
                return GetScaleByStringLength(skillName.Length, 7, 1.0f, skillNameMaxLength, 0.625f);
            }
        }

        /// <summary>
        /// Maps the clamped length linearly from the length bounds onto the two scales. A max that
        /// is not above min is logged and replaced by min + 1, so the divisor is never zero.
        /// </summary>
        public static float GetScaleByStringLength(int stringLength, int _lengthMin, float _scaleMin, int _lengthMax, float _scaleMax)
        {
            if (_lengthMax <= _lengthMin)
            {
                Debug.LogError(string.Format("length min[{0}] must less than length max[{1}]", _lengthMin, _lengthMax));
                _lengthMax = _lengthMin + 1;
            }

            var clampedLength = Mathf.Clamp(stringLength, _lengthMin, _lengthMax);

            float lengthRate = (float)(clampedLength - _lengthMin) / (float)(_lengthMax - _lengthMin);

            return Mathf.Lerp(_scaleMin, _scaleMax, lengthRate);
        }

        /// <summary>
        /// Returns everything before the last '(', or the whole name when there is none; for
        /// example 'Fire(Burn)' gives 'Fire'.
        /// </summary>
        public static string GetSkillPlaneName(string skillNameSrc)
        {
            if (string.IsNullOrEmpty(skillNameSrc))
            {
                return string.Empty;
            }
            int targetStreamTagIndex = skillNameSrc.LastIndexOf("(");
            string skillName = skillNameSrc;
            if (targetStreamTagIndex >= 0)
            {
                skillName = skillNameSrc.Substring(0, targetStreamTagIndex);
            }

            return skillName;
        }

        /// <summary>
        /// Returns the text between the last '(' and the last ')'; for example 'Fire(Burn)' gives
        /// 'Burn'. Gives empty when a bracket is missing, when '(' is the first character, when the
        /// brackets enclose nothing, or when the last ')' comes before the last '('.
        /// </summary>
        public static string GetSkillAbnormalName(string skillNameSrc)
        {
            int streamFrontIndex = skillNameSrc.LastIndexOf("(");
            int streamBackIndex = skillNameSrc.LastIndexOf(")");
            if (streamFrontIndex + 1 < streamBackIndex && streamFrontIndex > 0)
            {
                int length = streamBackIndex - (streamFrontIndex + 1);
                string tagName = skillNameSrc.Substring((streamFrontIndex + 1), length);
                return tagName;
            }
            return string.Empty;
        }

        public static void DisableComboInfo(Renderer comboCountRenderer, Renderer comboDamageRenderer)
        {
            if (comboCountRenderer != null)
            {
                comboCountRenderer.gameObject.SetActive(false);
            }
            if (comboDamageRenderer != null)
            {
                comboDamageRenderer.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// A null comboInfo or a comboIndex below 0 hides both labels. Otherwise the count label
        /// reads the localized key numbered comboIndex + 1, so comboIndex 0 uses
        /// battle.combo_count_1; a missing key leaves the label empty and logs an error.
        /// </summary>
        public static void SetComboInfo(Renderer comboCountRenderer, Renderer comboDamageRenderer, Landetix.Model.Battle.ActiveSkillComboInfo comboInfo, DamageType damageType)
        {
            if (comboInfo == null || comboInfo.comboIndex <= -1)
            {
                DisableComboInfo(comboCountRenderer, comboDamageRenderer);
            }
            else
            {
                if (comboCountRenderer != null)
                {
                    comboCountRenderer.gameObject.SetActive(true);
                    var comboCountFont = comboCountRenderer.gameObject.GetComponent<BattleCutInFont>();
                    if (comboCountFont != null)
                    {
                        var comboCountKey = string.Format("battle.combo_count_{0}", comboInfo.comboIndex + 1);
                        string comboCountText = string.Empty;
                        if (TeldaRel.Localize.Text.ContainsKey(comboCountKey))
                        {
                            comboCountText = TeldaRel.Localize.Text.Get(comboCountKey);
                        }
                        if (string.IsNullOrEmpty(comboCountText))
                        {
                            Debug.LogError(string.Format("failed to TeldaRel.Localize.Text.Get({0})", comboCountKey));
                        }
                        comboCountFont.Text = comboCountText;
                    }
                }

                if (comboDamageRenderer != null)
                {
                    // The damage label shows only when the coefficient differs from 1 by more than
                    // 1e-06 and the damage is physical or wis; a coefficient of 1.5 then prints as
                    // 1.5 between the two localized strings.
                    if (Mathf.Abs(1.0f - comboInfo.DamageCoeff) <= 1e-06f
                            || (damageType != DamageType.PhysicalDamage
                                && damageType != DamageType.WisDamage))
                    {
                        comboDamageRenderer.gameObject.SetActive(false);
                    }
                    else
                    {
                        comboDamageRenderer.gameObject.SetActive(true);
                        var comboDamageFont = comboDamageRenderer.gameObject.GetComponent<BattleCutInFont>();
                        if (comboDamageFont != null)
                        {
                            var comboDamageUpText = TeldaRel.Localize.Text.Get("battle.combo_damage_up");
                            var comboDamageScaleText = TeldaRel.Localize.Text.Get("battle.combo_damage_scale");
                            comboDamageFont.Text = comboDamageUpText + comboInfo.DamageCoeff.ToString("F1") + comboDamageScaleText;
                        }
                    }
                }
            }
        }

        #endregion

        #region outlines

        public enum OutLineType
        {
            None,
            Dir4,
            Dir4Diagonal,
            Dir8,
        }

        /// <summary>
        /// Builds the outline children on first use, then syncs them with the main mesh.
        /// </summary>
        private void UpdateText()
        {
            if (outLines == null)
            {
                CreateOutLines();
            }

            UpdateOutLineParams();
        }

        /// <summary>
        /// Null means not built yet; an empty list means built with type None, so UpdateText does
        /// not rebuild it.
        /// </summary>
        private List<TextMesh> outLines = null;

        private void DeleteOutLines()
        {
            if (outLines == null)
            {
                return;
            }

            var tempOutLines = new List<TextMesh>(outLines);
            foreach (var outLine in tempOutLines)
            {
                if (outLine != null && outLine.gameObject != null)
                {
                    // DestroyImmediate removes the child at once, which also works in edit mode.
                    DestroyImmediate(outLine.gameObject);
                }
            }

            outLines.Clear();
            // Null lets the next CreateOutLines build a fresh set.
            outLines = null;
        }

        /// <summary>
        /// Builds zero, four or eight children depending on outline type. It returns at once if a
        /// list already exists, so changing the type needs DeleteOutLines first.
        /// </summary>
        public void CreateOutLines()
        {
            if (outLines != null)
            {
                return;
            }
            outLines = new List<TextMesh>();

            int outLineNum = 0;
            switch (outLineType)
            {
                case OutLineType.None:
                    outLineNum = 0;
                    break;
                case OutLineType.Dir4:
                    outLineNum = 4;
                    break;
                case OutLineType.Dir4Diagonal:
                    outLineNum = 4;
                    break;
                case OutLineType.Dir8:
                    outLineNum = 8;
                    break;
            }

            // Outline children left from an earlier load are not in the list, so they are removed
            // before a new set is built.
            for (int c = gameObject.transform.childCount - 1; c >= 0; --c)
            {
                var child = gameObject.transform.GetChild(c);
                if (child.name.StartsWith("OutLine", System.StringComparison.Ordinal) && child.GetComponent<TextMesh>() != null)
                {
                    DestroyImmediate(child.gameObject);
                }
            }

            for (int i = 0; i < outLineNum; ++i)
            {
                var outlineObj = new GameObject();
                // Same layer as the parent, so the same cameras draw the outline.
                outlineObj.layer = gameObject.layer;
                outlineObj.name = "OutLine" + i;
                outlineObj.transform.parent = gameObject.transform;
                outlineObj.transform.localPosition = Vector3.zero;
                outlineObj.transform.localRotation = Quaternion.identity;
                outlineObj.transform.localScale = Vector3.one;

                var newOutLineTextMesh = outlineObj.AddComponent<TextMesh>();
                var meshRenderer = newOutLineTextMesh.GetComponent<MeshRenderer>();
                if (meshRenderer != null)
                {
                    meshRenderer.castShadows = false;
                    meshRenderer.receiveShadows = false;
                    // Copies the main text's material; UpdateOutLineMaterial can replace it later.
                    meshRenderer.sharedMaterial = TextMesh.GetComponent<MeshRenderer>().sharedMaterial;
                }

                outLines.Add(newOutLineTextMesh);
            }
        }

        /// <summary>
        /// Places child i at entry i of the current type's table times outLineXYOffset, forces z to
        /// outLineZOffset, and copies color and the main mesh's text settings. Example: Dir4 with
        /// an x/y offset of 0.05 and a z offset of 0.1 puts child 2 at (0.05, 0, 0.1).
        /// </summary>
        private void UpdateOutLineParams()
        {
            int i = 0;
            foreach (var outline in outLines)
            {
                Vector3 offset = Vector3.zero;
                switch (outLineType)
                {
                    case OutLineType.Dir4:
                        // A child beyond the table's length keeps zero x and y offset.
                        if (0 <= i && i < offsetsDir4.Length)
                        {
                            offset = offsetsDir4[i] * outLineXYOffset;
                        }
                        break;
                    case OutLineType.Dir4Diagonal:
                        if (0 <= i && i < offsetsDir4Diagonal.Length)
                        {
                            offset = offsetsDir4Diagonal[i] * outLineXYOffset;
                        }
                        break;
                    case OutLineType.Dir8:
                        if (0 <= i && i < offsetsDir8.Length)
                        {
                            offset = offsetsDir8[i] * outLineXYOffset;
                        }
                        break;
                }
                offset.z = outLineZOffset;

                outline.gameObject.transform.localPosition = offset;
                outline.color = outlineColor;
                outline.text = TextMesh.text;
                outline.alignment = TextMesh.alignment;
                outline.anchor = TextMesh.anchor;
                outline.characterSize = TextMesh.characterSize;
                outline.font = TextMesh.font;
                outline.fontSize = TextMesh.fontSize;
                outline.fontStyle = TextMesh.fontStyle;
                outline.lineSpacing = TextMesh.lineSpacing;
                outline.offsetZ = TextMesh.offsetZ;
                outline.richText = TextMesh.richText;
                outline.tabSize = TextMesh.tabSize;

                ++i;
            }
        }

        #endregion
    }
}
