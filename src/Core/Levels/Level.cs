/*
 * Holds the full definition of one puzzle level, including its starting elements, enabled tools,
 * rule spells, combos, theorems, goals and camera zoom settings, and converts it to and from a
 * JSON dictionary. Deserialize reads each key with a default, so partial files still load, and it
 * decodes elements and goals through their factories. GetData writes the same keys, so a new field
 * has to be added to both methods under the same key.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Json;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Levels
{
    public class Level : IJsonSerializable<Level>
    {
        public string name = "LevelX";
        /// <summary>
        /// Neither Deserialize nor GetData reads or writes this field, so it exists only in memory.
        /// </summary>
        public string directoryName = "";
        public int difficulty;
        public string tutoName = "";
        public int coinsPrice;
        /// <summary>
        /// This default of 1 is also the value Deserialize uses when a move threshold is missing.
        /// </summary>
        public int nbMovesMin1 = 1;
        public int nbMovesMin2 = 1;
        public List<ElementBase> elements = new List<ElementBase>();
        public List<string> tools = new List<string>();
        public List<string> ruleSpells = new List<string>();
        public List<string> combos = new List<string>();
        public List<string> theorems = new List<string>();
        public List<ComboGoalManager.ComboDescriptor> goals = new List<ComboGoalManager.ComboDescriptor>();

        public bool useSwitchModeButton;
        public float zoomStart = 1.0f;
        public Vector2 zoomPos = Vector2.zero;
        public float zoomAngle = 1.0f;
        public float zoomMacaron = 1.0f;

        public LevelController.InputMode inputMode;

        /// <summary>
        /// Replaces the whole tool list instead of adding to it, so calling ActiveTools() with no
        /// arguments leaves an empty list.
        /// </summary>
        public void ActiveTools(params string[] tools)
        {
            this.tools = tools.ToList();
        }

        public Level Deserialize(Dictionary<string, object> data)
        {
            var level = new Level();

            var request = new JsonRequest(data);

            level.name = request.OptionalStringField("m_Name", "LevelX");
            level.difficulty = request.OptionalIntField("m_Difficulty", 0);
            level.tutoName = request.OptionalStringField("m_TutoName", "");
            level.coinsPrice = request.OptionalIntField("m_CoinsPrice", 0);
            level.nbMovesMin1 = request.OptionalIntField("m_NbMovesMin1", 1);
            level.nbMovesMin2 = request.OptionalIntField("m_NbMovesMin2", 1);
            level.elements = request.DecodeListType("m_LStartingElt", ElementFactory.Instance);
            level.tools = request.DecodeListType<string>("m_LActiveTool");
            level.ruleSpells = request.DecodeListType<string>("m_LActiveRuleSpells");
            level.combos = request.DecodeListType<string>("m_LActiveCombo");
            level.theorems = request.DecodeListType<string>("m_LActiveTheorem");
            level.goals = request.DecodeListType("m_LGoalDesc", ComboGoalManager.ComboDescriptorFactory.Instance);
            // GetData stores the input mode as the enum's name and it is parsed back here, falling
            // back to Rule when the key is absent.
            level.inputMode = request.DecodeOptionalEnum("m_StartInputMode", LevelController.InputMode.Rule);
            // These fallbacks come from the fresh level's own field initializers, so a missing
            // m_ZoomStart, for example, stays 1.0.
            level.useSwitchModeButton = request.DecodeOptionalBool("m_UseSwitchModeButton", level.useSwitchModeButton);
            level.zoomStart = request.DecodeOptionalFloat("m_ZoomStart", level.zoomStart);
            // Unlike the other zoom values, a missing zoom position defaults to the center of
            // ScreenManager.ScreenReal at load time, not to the field's Vector2.zero.
            level.zoomPos = request.DecodeOptionalVector2("m_ZoomPos", ScreenManager.ScreenReal.center);
            level.zoomAngle = request.DecodeOptionalFloat("m_ZoomAngle", level.zoomAngle);
            level.zoomMacaron = request.DecodeOptionalFloat("m_ZoomMacaron", level.zoomMacaron);
            return level;
        }

        private void RemoveEmptyCargoLines(Level level)
        {
        }

        public Dictionary<string, object> GetData()
        {
            RemoveEmptyCargoLines(this);
            var data = new Dictionary<string, object>();
            data.Add("m_Name", name);
            data.Add("m_Difficulty", difficulty);
            data.Add("m_TutoName", tutoName);
            data.Add("m_CoinsPrice", coinsPrice);
            data.Add("m_NbMovesMin1", nbMovesMin1);
            data.Add("m_NbMovesMin2", nbMovesMin2);
            // Elements and goals are written as lists of dictionaries, while the string lists are
            // stored as they are.
            data.Add("m_LStartingElt", JsonRequest.TransformLDico(elements));
            data.Add("m_LActiveTool", tools);
            data.Add("m_LActiveRuleSpells", ruleSpells);
            data.Add("m_LActiveCombo", combos);
            data.Add("m_LActiveTheorem", theorems);
            data.Add("m_LGoalDesc", JsonRequest.TransformLDico(goals));
            data.Add("m_StartInputMode", inputMode.ToString());
            data.Add("m_UseSwitchModeButton", useSwitchModeButton);
            data.Add("m_ZoomStart", zoomStart);
            data.Add("m_ZoomPos", zoomPos.ToJson());
            data.Add("m_ZoomAngle", zoomAngle);
            data.Add("m_ZoomMacaron", zoomMacaron);
            return data;
        }

        public string Serialize()
        {
            return Json.Json.Serialize(GetData());
        }
    }
}
