/*
 * Carries one level's legacy progress (its lock, price, stars, difficulty and win flag) and maps
 * it to the current LevelStatus type. GetData and Deserialize use the same eight keys, and missing
 * keys load with defaults that leave the level locked, not won and without stars.
 */
using System;
using System.Collections.Generic;
using TalreLin.Geometry.Json;
using UnityEngine;

namespace TalreLin.Geometry.Core.Progression.Legacy
{
    [Serializable]
    public class LegacyLevelStatus : IJsonSerializable<LegacyLevelStatus>
    {
        public bool Locked;
        public int CoinsPrice;
        public bool Star1;
        public bool Star2;
        public bool Star3;
        public string ID = "";
        public int Difficulty;
        public bool Won;

        public Dictionary<string, object> GetData()
        {
            var data = new Dictionary<string, object>();
            data.Add("ID", ID);
            data.Add("Difficulty", Difficulty);
            data.Add("Locked", Locked);
            data.Add("CoinsPrice", CoinsPrice);
            data.Add("Won", Won);
            data.Add("Star1", Star1);
            data.Add("Star2", Star2);
            data.Add("Star3", Star3);
            return data;
        }


        public LegacyLevelStatus Deserialize(Dictionary<string, object> data)
        {
            var req = new JsonRequest(data);

            var res = new LegacyLevelStatus();
            // A missing Locked key gives true, so a status with no lock information stays locked,
            // while missing stars and Won default to false.
            res.ID = req.OptionalStringField("ID", "Unknow ID");
            res.Difficulty = req.OptionalIntField("Difficulty", 0);
            res.Locked = req.DecodeOptionalBool("Locked", true);
            res.CoinsPrice = req.OptionalIntField("CoinsPrice", 0);
            res.Star1 = req.OptionalBooleanField("Star1", false);
            res.Star2 = req.OptionalBooleanField("Star2", false);
            res.Star3 = req.OptionalBooleanField("Star3", false);
            res.Won = req.OptionalBooleanField("Won", false);
            return res;
        }

        public string Serialize()
        {
            return Json.Json.Serialize(GetData());
        }

        /// <summary>
        /// Compares all eight fields one by one: null gives false and the same reference gives
        /// true. It is an overload, not an override of object.Equals, so code that calls
        /// object.Equals does not use it.
        /// </summary>
        public bool Equals(LegacyLevelStatus other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;

            return
                Locked == other.Locked &&
                CoinsPrice == other.CoinsPrice &&
                Star1 == other.Star1 &&
                Star2 == other.Star2 &&
                Star3 == other.Star3 &&
                ID == other.ID &&
                Difficulty == other.Difficulty &&
                Won == other.Won
                ;
        }

        /// <summary>
        /// Fields map one to one, with CoinsPrice becoming coins and Won becoming isWon.
        /// </summary>
        public LevelStatus ToLevelStatus()
        {
            var level = new LevelStatus
            {
                id = ID,
                difficulty = Difficulty,
                coins = CoinsPrice,
                locked = Locked,
                isWon = Won,
                star1 = Star1,
                star2 = Star2,
                star3 = Star3,
            };

            return level;
        }
    }
}
