/*
 * Holds the configuration of debug HUD lines as a ScriptableObject. The serialized debugLines list
 * is indexed by DebugInfoInit into the lines Hashtable, keyed by info type. Every query and output
 * method acts only for types present in that table. DebugInfoInit must run first, because lines is
 * null until it does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RenleTra;
using UnityEngine;

 namespace RenleTra
 {
     public class DebugInfo : ScriptableObject {

         public enum DebugInfoType
         {
             AVAILABLE_ENEMIES = 0,
             HERO_LEVEL ,
             HERO_EXP ,
             HERO_SPEED ,
             FPS ,
             BANK ,
             HERO_XY ,
             WAVE_INFO ,
             GAME_TIME ,
             LEVELDATA_LEVEL ,
             SPAWN_IDLETIME ,
             BAD_SPAWNS,
             FIRE_RATE,
             WEAPON_MODS,
             HERO_MONEY,
             WEAPON_DAMAGE,
             WEAPON_RANGE,
             BULLET_SPEED,
             CURRENT_SPEED,
             STAGE_NAME,
             LIFE_LEVELS,
             STAGE_TIME,
             HERO_CAR_HP
         }

         /// <summary>
         /// line and color choose the HUD row and tint. formatTxt, when not empty, replaces the
         /// caller's format in AppendStr. Entries with show false are left out of the index.
         /// </summary>
         [Serializable]
         public class DebugLine
         {
             public DebugInfoType infoType;
             public int line;
             public Color color;
             public string formatTxt;
             public bool show = true;
         }

         public List<DebugLine> debugLines = new List<DebugLine>();
		 public Hashtable lines;
		 Banks _banks;

         /// <summary>
         /// Returns null for types that are hidden or not configured.
         /// </summary>
         public DebugLine GetDebugLine(DebugInfoType info_type)
         {
             if (lines.Contains(info_type))
             {
                 return lines[info_type] as DebugLine;
             }
             return null;
         }

         public void AppendStr(StringBuilder sb, DebugInfoType info_type, string formatStr, params object[] args)
         {
             if (lines.Contains(info_type))
             {
                 var db = lines[info_type] as DebugLine;
                 if (db != null)
                 {
                     // A configured formatTxt gets a newline added, but the caller's formatStr is
                     // used as given, so it must carry its own newline.
                     if (db.formatTxt != string.Empty)
                     {
                         sb.AppendFormat(db.formatTxt + "\n", args);
                     }
                     else
                     {
                         sb.AppendFormat(formatStr, args);
                     }
                 }
             }
         }
        
        /// <summary>
        /// Uses the caller's format even when the entry has its own formatTxt. It returns an empty
        /// string for hidden or missing types.
        /// </summary>
        public string GetStr(DebugInfoType info_type, string formatStr, params object[] args)
        {
            if (lines.Contains(info_type))
            {
                var db = lines[info_type] as DebugLine;
                if (db != null)
                {
                        return string.Format(formatStr, args);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns txt unchanged for enabled types, and an empty string otherwise.
        /// </summary>
        public string GetStr(DebugInfoType info_type, string txt)
        {
            if (lines.Contains(info_type))
            {
                var db = lines[info_type] as DebugLine;
                if (db != null)
                {
                    return txt;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Sends the text to the HUD row and colour configured for this type; hidden types produce
        /// no call.
        /// </summary>
        public void ShowDebugLine(DebugInfoType info_type, string txt)
        {
            if (lines.Contains(info_type))
            {
                var db = lines[info_type] as DebugLine;
                if (db != null)
                {
                    GameManager.instance.hud.ShowDebugText(txt, db.line, db.color);
                }
            }
        }

         public void DebugInfoInit()
         {
             lines = new Hashtable();
             foreach (var l in debugLines)
			{
				if (l.show)
				{
					// A duplicate is logged, then Hashtable.Add throws ArgumentException. That
					// stops the loop, so entries after it are not indexed.
					if(lines.ContainsKey(l.infoType))
					{
					    Debug.LogError("DUBLICATE: " + l.infoType);
					}
					lines.Add(l.infoType,l);
				}
			}
         } 

		}
}
