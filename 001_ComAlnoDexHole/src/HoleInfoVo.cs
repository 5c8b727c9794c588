/*
 * Serializable descriptions of the holes in one match. Each field has a default, so an entry works
 * without every value, and SkinColor uses the RRGGBB form that BaseHole parses.
 */
using System;
using System.Collections.Generic;

namespace Com.AlnoDex.Hole
{
    [Serializable]
    public class HoleInfoVo
    {
        public string HoleName = "";
        public string SkinName = "Skin_0";
        public string SkinColor = "FFFFFF";
        public string HoleType = "Hole_1";
    }

    [Serializable]
    public class HoleMatchData
    {
        public List<HoleInfoVo> List = new List<HoleInfoVo>();
    }
}
