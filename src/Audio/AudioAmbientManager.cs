/*
 * Builds per-floor ambient audio tables and the singleton that plays them.
 * FloorAmbParams.InitParams fills a list with one entry per floor, and each entry maps every
 * AmbientMeteoTimeline.MeteoState to a background sound name, a music name and a set of random sfx
 * settings. AudioAmbientManager owns that list, the meteo timeline, the background, music and
 * event tracks and an ActionManager, and while active it updates them every frame. When the floor
 * or the meteo state changes, it tells each track to refresh. AudioBackgroundTrack reads the
 * current entry back through AudioAmbientManager.Instance and plays it through AudioManager's
 * music calls, scaling the volume for rain and for being inside a level.
 */
namespace TalreLin.Geometry.Audio
{
    using System.Collections.Generic;
    using Actions;
    using UnityEngine;
    using Utilities;
    using Core.Progression;
    /// <summary>
    /// Audio settings for one floor, keyed by meteo state. Instances are only built by the static
    /// AddFloor methods and are looked up by list index in
    /// AudioAmbientManager.GetCurrentFloorParams.
    /// </summary>
    public class FloorAmbParams
    {

        /// <summary>
        /// Music name per meteo state. An empty string is stored for Rain on floors 0 to 5, and
        /// floor 6 stores no entries at all, so GetCurrentMusicName returns "" in both cases.
        /// </summary>
        public readonly Dictionary<AmbientMeteoTimeline.MeteoState, string> meteoMusicMap = new Dictionary<AmbientMeteoTimeline.MeteoState, string>();
        /// <summary>
        /// Background sound name per meteo state. AudioBackgroundTrack prefixes it with
        /// "Sounds/Background/" to build the resource path.
        /// </summary>
        public readonly Dictionary<AmbientMeteoTimeline.MeteoState, string> meteoBackgroundSoundMap = new Dictionary<AmbientMeteoTimeline.MeteoState, string>();
        /// <summary>
        /// Random sfx settings per meteo state. Several keys usually share one SfxParams instance,
        /// so changing its fields through one state changes it for all of those states.
        /// </summary>
        public readonly Dictionary<AmbientMeteoTimeline.MeteoState, SfxParams> meteoSfxMap = new Dictionary<AmbientMeteoTimeline.MeteoState, SfxParams>();

        // floor params
        public float m_SoundBgVolume = 1.0f;

        /// <summary>
        /// Random sfx pool with delay and volume ranges, plus a second pool named with an "Ins"
        /// suffix that has its own ranges. Fields left unset keep these defaults, so the rain sets
        /// below get delays of 0.5 to 3 and volumes of 0.8 to 1.0 for their Ins pool.
        /// </summary>
        public class SfxParams
        {
            /// <summary>
            /// Candidate sound names. The list field is readonly but its contents are not, so the
            /// AddFloor methods fill it after construction.
            /// </summary>
            public readonly List<string> sfxList = new List<string>();
            /// <summary>
            /// Min/max pairs give the range for the delay between sfx and for their volume. Every
            /// floor below sets min below max.
            /// </summary>
            public float m_MinSfxDelay      = 2.0f;
            public float m_MaxSfxDelay      = 5.0f;
            public float m_MinSfxVolume     = 0.5f;
            public float m_MaxSfxVolume     = 1.0f;

            /// <summary>
            /// Second sound pool. Only the Rain sets below put names in it, and every other set
            /// leaves it empty.
            /// </summary>
            public List<string> m_LSfxIns = new List<string>();
            public float m_MinSfxDelayIns = 0.5f;
            public float m_MaxSfxDelayIns = 3.0f;
            public float m_MinSfxVolumeIns = 0.8f;
            public float m_MaxSfxVolumeIns = 1.0f;
        }

        /// <summary>
        /// Appends floors in a fixed order, so each list index equals the floor number for 0 to 6
        /// and index 7 holds the alternate floor-6 entry. GetCurrentFloorParams depends on that
        /// last entry being at Count-1, so a new floor must be inserted before AddFloor6bis.
        /// Calling this twice on the same list appends a second set of eight entries.
        /// </summary>
        public static void InitParams(ref List<FloorAmbParams> _LFloorParams)
        {
            AddFloor0(ref _LFloorParams);
            AddFloor1(ref _LFloorParams);
            AddFloor2(ref _LFloorParams);
            AddFloor3(ref _LFloorParams);
            AddFloor4(ref _LFloorParams);
            AddFloor5(ref _LFloorParams);
            AddFloor6(ref _LFloorParams);
            AddFloor6bis(ref _LFloorParams);
        }

        /// <summary>
        /// Floor 0 table. Every map gets exactly one Add per state; a second Add for the same key
        /// would throw ArgumentException from Dictionary.
        /// </summary>
        private static void AddFloor0(ref List<FloorAmbParams> floorParams)
        {
            var floorAmbParams = new FloorAmbParams();

            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Morning, "atmo_RDC");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Midday, "atmo_RDC");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Rain, "atmo_rain");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Evening, "atmo_RDC");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Night, "atmo_RDC");


            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Morning, "Transience-m");
            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Midday, "Transience-m");
            // Rain stores an empty music name, so music lookups for Rain on this floor yield "".
            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Rain, "");
            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Evening, "Transience-m");
            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Night, "Transience-m");

            // sfx params
            var sfxParams = new SfxParams();
            sfxParams.sfxList.Add("RND_rdc_00");
            sfxParams.sfxList.Add("RND_rdc_01");
            sfxParams.sfxList.Add("RND_rdc_02");
            
            sfxParams.m_MinSfxDelay = 5.0f;
            sfxParams.m_MaxSfxDelay = 10.0f;
            sfxParams.m_MinSfxVolume = 0.2f;
            sfxParams.m_MaxSfxVolume = 0.5f;
            // The same sfxParams instance serves Morning, Midday, Evening and Night, while Rain
            // gets its own set with thunder sounds and a drop pool.
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Morning, sfxParams);
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Midday, sfxParams);  


            var sfxParamsRain = new SfxParams();
            sfxParamsRain.sfxList.Add("RND_thunder_00");
            sfxParamsRain.sfxList.Add("RND_thunder_01");
            sfxParamsRain.m_MinSfxDelay = 7.0f;
            sfxParamsRain.m_MaxSfxDelay = 12.0f;
            sfxParamsRain.m_MinSfxVolume = 0.2f;
            sfxParamsRain.m_MaxSfxVolume = 0.4f;
            
            // Only the drop names are set for the Ins pool, so its delay and volume ranges stay at
            // the SfxParams defaults.
            sfxParamsRain.m_LSfxIns.Add("RND_drop_00");
            sfxParamsRain.m_LSfxIns.Add("RND_drop_01");
            sfxParamsRain.m_LSfxIns.Add("RND_drop_02");
               
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Rain, sfxParamsRain);
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Evening, sfxParams);
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Night, sfxParams);

            // Appended last so that this floor lands at the list index matching the order of the
            // calls in InitParams.
            floorParams.Add(floorAmbParams);
        }

        /// <summary>
        /// Floor 1 table, laid out like floor 0 but with forest sounds and different delay and
        /// volume ranges.
        /// </summary>
        private static void AddFloor1(ref List<FloorAmbParams> floorParams)
        {
            var floorAmbParams = new FloorAmbParams();

            // background params
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Morning, "atmo_forest");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Midday, "atmo_forest");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Rain, "atmo_rain");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Evening, "atmo_forest");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Night, "atmo_forest");

            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Morning, "Take10-m");
            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Midday, "Take10-m");
            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Rain, "");
            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Evening, "Take10-m");
            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Night, "Take10-m");

            // sfx params
            var sfxParams = new SfxParams();
            sfxParams.sfxList.Add("RND_forest_00");
            sfxParams.sfxList.Add("RND_forest_01");
            sfxParams.sfxList.Add("RND_forest_02");
            sfxParams.sfxList.Add("RND_forest_03");
            sfxParams.sfxList.Add("RND_forest_04");
            sfxParams.sfxList.Add("RND_forest_05");

            sfxParams.m_MinSfxDelay = 3.0f;
            sfxParams.m_MaxSfxDelay = 8.0f;

            sfxParams.m_MinSfxVolume = 0.2f;
            sfxParams.m_MaxSfxVolume = 0.5f;

            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Morning, sfxParams);
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Midday, sfxParams);

            var sfxParamsRain = new SfxParams();
            sfxParamsRain.sfxList.Add("RND_thunder_00");
            sfxParamsRain.sfxList.Add("RND_thunder_01");
            sfxParamsRain.m_MinSfxDelay = 6.0f;
            sfxParamsRain.m_MaxSfxDelay = 10.0f;
            sfxParamsRain.m_MinSfxVolume = 0.3f;
            sfxParamsRain.m_MaxSfxVolume = 0.5f;
            
            sfxParamsRain.m_LSfxIns.Add("RND_drop_00");
            sfxParamsRain.m_LSfxIns.Add("RND_drop_01");
            sfxParamsRain.m_LSfxIns.Add("RND_drop_02");

            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Rain, sfxParamsRain);
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Evening, sfxParams);
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Night, sfxParams);

            floorParams.Add(floorAmbParams);
        }

        /// <summary>
        /// Floor 2 table, using water sounds. Its rain volumes (0.4 to 0.6) are louder than those
        /// of floors 0 and 1.
        /// </summary>
        private static void AddFloor2(ref List<FloorAmbParams> floorParams)
        {
            var floorAmbParams = new FloorAmbParams();

            // background params
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Morning, "atmo_water");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Midday, "atmo_water");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Rain, "atmo_rain");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Evening, "atmo_water");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Night, "atmo_water");

            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Morning, "Journey-m");
            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Midday, "Journey-m");
            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Rain, "");
            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Evening, "Journey-m");
            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Night, "Journey-m");

            // sfx params
            var sfxParams = new SfxParams();
            sfxParams.sfxList.Add("RND_water_00");
            sfxParams.sfxList.Add("RND_water_01");
            sfxParams.sfxList.Add("RND_water_02");
            sfxParams.sfxList.Add("RND_water_03");
            sfxParams.sfxList.Add("RND_water_04");
            sfxParams.sfxList.Add("RND_water_05");

            sfxParams.m_MinSfxDelay = 3.0f;
            sfxParams.m_MaxSfxDelay = 8.0f;

            sfxParams.m_MinSfxVolume = 0.2f;
            sfxParams.m_MaxSfxVolume = 0.5f;
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Morning, sfxParams);
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Midday, sfxParams);  


            var sfxParamsRain = new SfxParams();
            sfxParamsRain.sfxList.Add("RND_thunder_00");
            sfxParamsRain.sfxList.Add("RND_thunder_01");
            sfxParamsRain.m_MinSfxDelay = 5.0f;
            sfxParamsRain.m_MaxSfxDelay = 10.0f;
            sfxParamsRain.m_MinSfxVolume = 0.4f;
            sfxParamsRain.m_MaxSfxVolume = 0.6f;
            
            sfxParamsRain.m_LSfxIns.Add("RND_drop_00");
            sfxParamsRain.m_LSfxIns.Add("RND_drop_01");
            sfxParamsRain.m_LSfxIns.Add("RND_drop_02");
               
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Rain, sfxParamsRain);
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Evening, sfxParams);
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Night, sfxParams);

            floorParams.Add(floorAmbParams);
        }

        /// <summary>
        /// Floor 3 table, using wind sounds.
        /// </summary>
        private static void AddFloor3(ref List<FloorAmbParams> floorParams)
        {
            var floorAmbParams = new FloorAmbParams();

            // background params
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Morning, "atmo_wind");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Midday, "atmo_wind");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Rain, "atmo_rain");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Evening, "atmo_wind");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Night, "atmo_wind");

            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Morning, "Travels-m");
            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Midday, "Travels-m");
            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Rain, "");
            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Evening, "Travels-m");
            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Night, "Travels-m");

            // sfx params
            var sfxParams = new SfxParams();
            sfxParams.sfxList.Add("RND_wind_00");
            sfxParams.sfxList.Add("RND_wind_01");

            sfxParams.m_MinSfxDelay = 3.0f;
            sfxParams.m_MaxSfxDelay = 8.0f;
            
            sfxParams.m_MinSfxVolume = 0.2f;
            sfxParams.m_MaxSfxVolume = 0.5f;
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Morning, sfxParams);
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Midday, sfxParams);  


            var sfxParamsRain = new SfxParams();
            sfxParamsRain.sfxList.Add("RND_thunder_00");
            sfxParamsRain.sfxList.Add("RND_thunder_01");
            sfxParamsRain.m_MinSfxDelay = 6.0f;
            sfxParamsRain.m_MaxSfxDelay = 10.0f;
            sfxParamsRain.m_MinSfxVolume = 0.5f;
            sfxParamsRain.m_MaxSfxVolume = 0.7f;
            
            sfxParamsRain.m_LSfxIns.Add("RND_drop_00");
            sfxParamsRain.m_LSfxIns.Add("RND_drop_01");
            sfxParamsRain.m_LSfxIns.Add("RND_drop_02");
               
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Rain, sfxParamsRain);
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Evening, sfxParams);
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Night, sfxParams);

            floorParams.Add(floorAmbParams);
        }

        /// <summary>
        /// Floor 4 table. Rain and sfx ranges match floor 3, but the sounds and music differ.
        /// </summary>
        private static void AddFloor4(ref List<FloorAmbParams> floorParams)
        {
            var floorAmbParams = new FloorAmbParams();

            // background params
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Morning, "atmo_forest");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Midday, "atmo_forest");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Rain, "atmo_rain");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Evening, "atmo_forest");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Night, "atmo_forest");

            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Morning, "GamePlayIdea-m");
            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Midday, "GamePlayIdea-m");
            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Rain, "");
            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Evening, "GamePlayIdea-m");
            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Night, "GamePlayIdea-m");

            // sfx params
            var sfxParams = new SfxParams();
            sfxParams.sfxList.Add("RND_shroom_00");
            sfxParams.sfxList.Add("RND_shroom_01");
            sfxParams.sfxList.Add("RND_shroom_02");

            sfxParams.m_MinSfxDelay = 3.0f;
            sfxParams.m_MaxSfxDelay = 8.0f;
            
            sfxParams.m_MinSfxVolume = 0.2f;
            sfxParams.m_MaxSfxVolume = 0.5f;
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Morning, sfxParams);
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Midday, sfxParams);  


            var sfxParamsRain = new SfxParams();
            sfxParamsRain.sfxList.Add("RND_thunder_00");
            sfxParamsRain.sfxList.Add("RND_thunder_01");
            sfxParamsRain.m_MinSfxDelay = 6.0f;
            sfxParamsRain.m_MaxSfxDelay = 10.0f;
            sfxParamsRain.m_MinSfxVolume = 0.5f;
            sfxParamsRain.m_MaxSfxVolume = 0.7f;
            
            sfxParamsRain.m_LSfxIns.Add("RND_drop_00");
            sfxParamsRain.m_LSfxIns.Add("RND_drop_01");
            sfxParamsRain.m_LSfxIns.Add("RND_drop_02");
               
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Rain, sfxParamsRain);
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Evening, sfxParams);
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Night, sfxParams);

            floorParams.Add(floorAmbParams);
        }

        /// <summary>
        /// Floor 5 table. It has the loudest rain thunder range of floors 0 to 5 (0.6 to 0.8).
        /// </summary>
        private static void AddFloor5(ref List<FloorAmbParams> floorParams)
        {
            var floorAmbParams = new FloorAmbParams();

            // background params
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Morning, "atmo_volcano");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Midday, "atmo_volcano");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Rain, "atmo_rain");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Evening, "atmo_volcano");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Night, "atmo_volcano");

            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Morning, "Omni-m");
            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Midday, "Omni-m");
            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Rain, "");
            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Evening, "Omni-m");
            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Night, "Omni-m");

            // sfx params
            var sfxParams = new SfxParams();
            sfxParams.sfxList.Add("RND_volcano_00");
            sfxParams.sfxList.Add("RND_volcano_01");
            sfxParams.sfxList.Add("RND_volcano_02");
            sfxParams.sfxList.Add("RND_volcano_03");


            sfxParams.m_MinSfxDelay = 3.0f;
            sfxParams.m_MaxSfxDelay = 8.0f;
                        
            sfxParams.m_MinSfxVolume = 0.2f;
            sfxParams.m_MaxSfxVolume = 0.5f;
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Morning, sfxParams);
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Midday, sfxParams);  


            var sfxParamsRain = new SfxParams();
            sfxParamsRain.sfxList.Add("RND_thunder_00");
            sfxParamsRain.sfxList.Add("RND_thunder_01");
            sfxParamsRain.m_MinSfxDelay = 5.0f;
            sfxParamsRain.m_MaxSfxDelay = 9.0f;
            sfxParamsRain.m_MinSfxVolume = 0.6f;
            sfxParamsRain.m_MaxSfxVolume = 0.8f;
            
            sfxParamsRain.m_LSfxIns.Add("RND_drop_00");
            sfxParamsRain.m_LSfxIns.Add("RND_drop_01");
            sfxParamsRain.m_LSfxIns.Add("RND_drop_02");
               
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Rain, sfxParamsRain);
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Evening, sfxParams);
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Night, sfxParams);

            floorParams.Add(floorAmbParams);
        }

        /// <summary>
        /// Floor 6 table. No music entries are added, and every state, including Rain, uses the
        /// same background and sfx set, so weather changes here do not change what plays.
        /// </summary>
        private static void AddFloor6(ref List<FloorAmbParams> floorParams)
        {
            var floorAmbParams = new FloorAmbParams();

            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Morning, "atmo_monster");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Midday, "atmo_monster");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Rain, "atmo_monster");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Evening, "atmo_monster");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Night, "atmo_monster");

            // Base background volume for this floor. Inside a level ComputeVolume scales it to
            // 0.666 * 0.4 = 0.2664.
            floorAmbParams.m_SoundBgVolume = 0.666f;

            var sfxParams = new SfxParams();
            sfxParams.sfxList.Add("RND_monster_00");
            sfxParams.sfxList.Add("RND_monster_01");
            sfxParams.m_MinSfxDelay = 8.0f;
            sfxParams.m_MaxSfxDelay = 10.0f;            
            sfxParams.m_MinSfxVolume = 0.5f;
            sfxParams.m_MaxSfxVolume = 0.7f;

            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Morning, sfxParams);
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Midday, sfxParams);
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Rain, sfxParams);
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Evening, sfxParams);
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Night, sfxParams);

            floorParams.Add(floorAmbParams);
        }

        /// <summary>
        /// Alternate floor-6 table at index 7. It is only returned once ProgressionStatusManager
        /// reports the game finished. Every state, Rain included, keeps forest background and
        /// Transience-m music, and no rain sfx or Ins pool is set.
        /// </summary>
        private static void AddFloor6bis(ref List<FloorAmbParams> floorParams)
        {
            var floorAmbParams = new FloorAmbParams();

            // background params
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Morning, "atmo_forest");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Midday, "atmo_forest");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Rain, "atmo_forest");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Evening, "atmo_forest");
            floorAmbParams.meteoBackgroundSoundMap.Add(AmbientMeteoTimeline.MeteoState.Night, "atmo_forest");

            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Morning, "Transience-m");
            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Midday, "Transience-m");
            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Rain, "Transience-m");
            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Evening, "Transience-m");
            floorAmbParams.meteoMusicMap.Add(AmbientMeteoTimeline.MeteoState.Night, "Transience-m");

            // sfx params
            var sfxParams = new SfxParams();
            sfxParams.sfxList.Add("RND_forest_00");
            sfxParams.sfxList.Add("RND_forest_01");
            sfxParams.sfxList.Add("RND_forest_02");
            sfxParams.sfxList.Add("RND_forest_03");
            sfxParams.sfxList.Add("RND_forest_04");
            sfxParams.sfxList.Add("RND_forest_05");

            sfxParams.m_MinSfxDelay = 3.0f;
            sfxParams.m_MaxSfxDelay = 8.0f;
            
            sfxParams.m_MinSfxVolume = 0.2f;
            sfxParams.m_MaxSfxVolume = 0.5f;
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Morning, sfxParams);
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Midday, sfxParams);
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Rain, sfxParams);
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Evening, sfxParams);
            floorAmbParams.meteoSfxMap.Add(AmbientMeteoTimeline.MeteoState.Night, sfxParams);

            floorParams.Add(floorAmbParams);
        }
    }

    /// <summary>
    /// Singleton front for ambient audio. It gates all track updates on isActive and serves the
    /// current floor's settings to the tracks. currentFloor starts at 0, so the floor-0 table is
    /// used until OnFloorChanged is called.
    /// </summary>
    public class AudioAmbientManager : MonoSingleton<AudioAmbientManager>
    {
        /// <summary>
        /// Gate for Update and OnGUI. It is also compared in SetActive so that repeated calls with
        /// the same value do nothing.
        /// </summary>
        private bool isActive;
        private int currentFloor;
        /// <summary>
        /// Passed on to the background and event tracks; the background track scales its volume by
        /// 0.4 while this is true.
        /// </summary>
        private bool isInsideLevel;
        /// <summary>
        /// Cached result of GameObject.Find("Rain"). It stays null if no such object exists, and
        /// every use checks for that.
        /// </summary>
        private GameObject rainGameObject;

        /// <summary>
        /// Stores the flag and forwards it to both tracks that take it. The music track is not
        /// told.
        /// </summary>
        public void SetIsInsideLevel(bool isInside) 
        {
            isInsideLevel = isInside;
            backgroundTrack.SetIsInsideLevel(isInsideLevel);
            audioEventTrack.SetIsInsideLevel(isInsideLevel);
        }

        public ActionManager GetActionMgr()
        {
            return actionManager;
        }

        /// <summary>
        /// Created with the manager and started in SetActive. Its current state is the key for
        /// every map lookup below.
        /// </summary>
        public AmbientMeteoTimeline GetAmbientMeteoTimeline { get; } = new AmbientMeteoTimeline();
        private readonly List<FloorAmbParams> floorParams = new List<FloorAmbParams>();
        private readonly AudioBackgroundTrack backgroundTrack = new AudioBackgroundTrack();
        private readonly AudioMusicTrack musicTrack = new AudioMusicTrack();
        private readonly AudioEventTrack audioEventTrack = new AudioEventTrack();
        private readonly ActionManager actionManager = new ActionManager();

        /// <summary>
        /// The field initializers have already created floorParams by the time this body runs, so
        /// InitParams can append straight into it.
        /// </summary>
        public AudioAmbientManager()
        {   
            FloorAmbParams.InitParams(ref floorParams);
        }

        /// <summary>
        /// Activating resets and restarts every track and applies the current meteo state.
        /// Deactivating stops the background, music and current sfx, and passes true to the music
        /// and sfx stops where ForceStop passes false.
        /// </summary>
        public void SetActive(bool isActive)
        {
            if (this.isActive == isActive)
            {
                return;
            }
            this.isActive = isActive;
            if (this.isActive)
            {
                // Stopping first clears the background track's current and previous names, so the
                // refresh in OnMeteoStateChanged sees an empty previous name and uses PlayMusic
                // instead of a fade.
                AudioManager.StopMusic();
                backgroundTrack.Stop();

                GetAmbientMeteoTimeline.Start();
                backgroundTrack.Start();
                musicTrack.Start();
                audioEventTrack.Start();
                
                // The lookup only runs while nothing is cached, and the object is hidden here
                // until OnMeteoStateChanged shows it again for Rain.
                if (rainGameObject == null)
                {
                    rainGameObject = GameObject.Find("Rain");
                }
                if (rainGameObject != null)
                {
                    rainGameObject.SetActive(false);
                }

                // Applies the current floor and state at once, instead of waiting for the timeline
                // to report a change.
                OnMeteoStateChanged();
            }
            else
            {
                backgroundTrack.Stop();
                musicTrack.StopMusic(true);
                audioEventTrack.StopCrtSfx(true);
            }
        }

        /// <summary>
        /// Like deactivation in SetActive, but it passes false to the music and sfx stops and does
        /// nothing when already inactive.
        /// </summary>
        public void ForceStop() 
        {
            if (isActive)
            {
                isActive = false;

                backgroundTrack.Stop();
                musicTrack.StopMusic(false);
                audioEventTrack.StopCrtSfx(false);
            }
        }

        /// <summary>
        /// Only clears the flag. No track is stopped, and later SetActive(false) calls return early
        /// because the flag already matches.
        /// </summary>
        public void DeActivate()
        {
            isActive = false;
        }

        /// <summary>
        /// Per-frame driver, run only while active. The timeline updates before the tracks, so the
        /// tracks read the state as it stands after this frame's timeline update.
        /// </summary>
        public void Update()
        {
            if (!isActive)
            {
                return;
            }

            GetAmbientMeteoTimeline.Update();
            backgroundTrack.Update();
            musicTrack.Update();
            audioEventTrack.Update();
            actionManager.Update();
        }

        /// <summary>
        /// Forwards GUI drawing to the action manager only while active.
        /// </summary>
        public void OnGUI()
        {
            if (!isActive)
            {
                return;
            }
            actionManager.OnGUI();
        }

        /// <returns>Returns null if no sfx params are found.</returns>
        public FloorAmbParams GetCurrentFloorParams()
        {
            // Worked case with the eight entries: floorIndex 6 equals Count-2, so once the game is
            // finished index 7 (the AddFloor6bis table) is returned instead of index 6. Any
            // floorIndex of 7 or more fails the Count-1 test and gives null.
            var floorIndex = currentFloor;
            // the last floor uses the additional params once the game is finished
            if (floorIndex < floorParams.Count - 1)
            {
                if (floorIndex == floorParams.Count - 2
                    && ProgressionStatusManager.Instance.Status.IsGameFinished)
                {
                    return floorParams[floorIndex + 1];
                }
                return floorParams[floorIndex];
            }
            return null;
        }
        /// <returns>Returns null if no sfx params are found.</returns>
        public FloorAmbParams.SfxParams GetCurrentSfxParams()
        {
            var floorParameters = GetCurrentFloorParams();
            if (floorParameters != null)
            {
                // Uses the indexer rather than ContainsKey, so a missing state would throw
                // KeyNotFoundException. Every table above adds all five states.
                return floorParameters.meteoSfxMap[GetAmbientMeteoTimeline.GetCurrentState()];
            }
            return null;
        }

        public string GetCurrentMusicName()
        {
            var floorParms = GetCurrentFloorParams();
            // The ContainsKey check lets floor 6, which has no music entries, return "" instead of
            // throwing.
            if (floorParms != null && floorParms.meteoMusicMap.ContainsKey(GetAmbientMeteoTimeline.GetCurrentState()))
            {
                return floorParms.meteoMusicMap[GetAmbientMeteoTimeline.GetCurrentState()];
            }
            return "";            
        }

        public string GetCurrentSoundBgName()
        {
            var floorParms = GetCurrentFloorParams();
            if (floorParms != null && floorParms.meteoBackgroundSoundMap.ContainsKey(GetAmbientMeteoTimeline.GetCurrentState()))
            {
                return floorParms.meteoBackgroundSoundMap[GetAmbientMeteoTimeline.GetCurrentState()];
            }
            return "";
        }

        /// <summary>
        /// Falls back to full volume 1 when no floor entry exists, for example when currentFloor is
        /// 7 or more.
        /// </summary>
        public float GetCurrentSoundBgVolume()
        {
            var floorParms = GetCurrentFloorParams();
            if (floorParms != null)
            {
                return floorParms.m_SoundBgVolume;
            }
            return 1f;
        }

        /// <summary>
        /// Entering the tower counts as outside a level. Activation applies the settings of the old
        /// currentFloor first, and the floor change then switches to the new one only if the number
        /// differs.
        /// </summary>
        public void OnStartTower(int _CrtFloor)
        {
            SetIsInsideLevel(false);
            SetActive(true);
            // When the floor is unchanged, SetActive has already applied this floor's settings
            // through OnMeteoStateChanged.
            if (currentFloor != _CrtFloor)
            {
                OnFloorChanged(_CrtFloor);
            }
        }

        /// <summary>
        /// Shares its three track refreshes with OnFloorChanged, and also shows the cached rain
        /// object only while the state is Rain.
        /// </summary>
        public void OnMeteoStateChanged()
        {
            backgroundTrack.StartCurrentFloorSoundBg();
            musicTrack.ResetIfMusicChanged();
            audioEventTrack.StopCrtSfx(true);
            if (rainGameObject != null)
            {
                if (GetAmbientMeteoTimeline.GetCurrentState() == AmbientMeteoTimeline.MeteoState.Rain)
                {
                    rainGameObject.SetActive(true);
                }
                else
                {
                    rainGameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Stores the floor before refreshing, because the refresh methods read currentFloor back
        /// through GetCurrentFloorParams.
        /// </summary>
        public void OnFloorChanged(int _NewFloor)
        {
            currentFloor = _NewFloor;
            backgroundTrack.StartCurrentFloorSoundBg();
            musicTrack.ResetIfMusicChanged();
            audioEventTrack.StopCrtSfx(true);
        }

    }
    
    /// <summary>
    /// Plays the current floor's background sound through AudioManager's music functions, fading
    /// between sounds and recomputing the volume on each refresh. Start and Update are empty.
    /// </summary>
    public class AudioBackgroundTrack
    {
        /// <summary>
        /// Seconds passed to FadeToMusic when one background sound replaces another.
        /// </summary>
        private float m_FadeDuration = 0.5f;
        /// <summary>
        /// Name from the previous refresh. It is compared with the current one to decide between
        /// doing nothing, PlayMusic and FadeToMusic.
        /// </summary>
        private string m_PrevSoundName = "";
        private string m_CrtSoundName = "";

        private float m_Volume = 1.0f;
        /// <summary>
        /// Last value from ComputeVolume. m_Volume is not read in the code shown.
        /// </summary>
        private float m_CrtVolume = 1.0f;  

        /// <summary>
        /// Replaces the floor's base volume whenever the rain background is playing. Inside a level
        /// this becomes 0.4 * 0.4 = 0.16.
        /// </summary>
        private float m_RainVolume = 0.4f;
        private bool m_IsInsideLevel = false;
        /// <summary>
        /// Multiplier applied after the rain override while inside a level.
        /// </summary>
        private float m_InsideVolumeRatio = 0.4f;

        public string  GetCrtSoundName()
        {
            return m_CrtSoundName;
        }

        /// <summary>
        /// Starts from the floor's m_SoundBgVolume, switches to m_RainVolume for "atmo_rain", then
        /// applies the inside ratio. For example, floor 0 outside gives 1.0, and floor 0 with rain
        /// inside a level gives 0.16.
        /// </summary>
        private float ComputeVolume()
        {
            var volume = AudioAmbientManager.Instance.GetCurrentSoundBgVolume();
            // The comparison uses the name from the last refresh, so the rain override follows
            // whatever sound is stored, not the meteo state itself.
            if (m_CrtSoundName == "atmo_rain")
            {
                volume = m_RainVolume;
            }
            if (m_IsInsideLevel)
            {
                volume *= m_InsideVolumeRatio;
            }
            return volume; 
        }
        /// <summary>
        /// Returns early on no change. Otherwise it recomputes the volume with the current sound
        /// name and applies it straight away, without restarting the sound.
        /// </summary>
        public void SetIsInsideLevel(bool _IsInside)
        {
            if (m_IsInsideLevel == _IsInside)
            {
                return;
            }
            m_IsInsideLevel = _IsInside;
            m_CrtVolume = ComputeVolume();
            // The background plays on AudioManager's music channel, so the volume is set there.
            AudioManager.SetMusicVolume(m_CrtVolume);
        }

        /// <summary>
        /// Reads the new name from the manager and recomputes the volume. It only calls
        /// AudioManager when the name differs from the previous one, so an unchanged name only
        /// updates the stored volume.
        /// </summary>
        public void StartCurrentFloorSoundBg()
        {
            m_PrevSoundName = m_CrtSoundName;
            m_CrtSoundName = AudioAmbientManager.Instance.GetCurrentSoundBgName();

            m_CrtVolume = ComputeVolume();

            string m_CrtSoundNamePath = "";
            // The path is built only for a non-empty, changed name. Changing to an empty name
            // passes an empty path to FadeToMusic.
            if (m_CrtSoundName != "" && m_PrevSoundName != m_CrtSoundName)
            {
                m_CrtSoundNamePath = "Sounds/Background/" + m_CrtSoundName;
            }
                
            // Case trace: "" to "atmo_forest" calls PlayMusic, "atmo_forest" to "atmo_rain" fades
            // over 0.5 seconds, and "atmo_rain" to "atmo_rain" makes no call.
            if (m_PrevSoundName != m_CrtSoundName)
            {
                if (m_PrevSoundName == "")
                {
                    AudioManager.PlayMusic(m_CrtSoundNamePath, m_CrtVolume);
                }
                else
                {
                    AudioManager.FadeToMusic(m_CrtSoundNamePath, m_CrtVolume, m_FadeDuration);
                }
            }
            
        }

        /// <summary>
        /// Calls AudioManager.StopMusic only when a sound was set. Both names are cleared either
        /// way, so the next StartCurrentFloorSoundBg plays without a fade.
        /// </summary>
        public void Stop()
        {
            if (m_CrtSoundName != "")
            {
                AudioManager.StopMusic();
            }
            m_PrevSoundName = "";
            m_CrtSoundName = "";
        }

        /// <summary>
        /// Empty. AudioAmbientManager.SetActive calls it alongside the other tracks' Start.
        /// </summary>
        public void Start()
        {
        }

        /// <summary>
        /// Empty. AudioAmbientManager.Update calls it every active frame.
        /// </summary>
        public void Update()
        {
        }
    }
}
