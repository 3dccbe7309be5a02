/*
 * Collects the debug lines for one replay frame; GetLinesList returns the stored list itself, so
 * callers that change it change this frame's lines.
 */
using UnityEngine;
using System.Collections.Generic;
using PELRILOR.HBDebug;
using PELRILOR;

namespace PELRILOR.HBDebug
{

public class DebugReplayFrame{
    private List<DebugGraphics.DebugLine> DebugLines;

    public DebugReplayFrame(){
        DebugLines = new List<DebugGraphics.DebugLine>();
    }

    public void AddLine(DebugGraphics.DebugLine line){
        DebugLines.Add(line);
    }

    public List<DebugGraphics.DebugLine> GetLinesList(){
        return DebugLines;
    }
}

}
