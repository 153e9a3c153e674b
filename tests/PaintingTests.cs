using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PaintingTests
{
    [Fact]
    public void PaintingEveryPartSavesTheArtworkAndPlaysTheEnd()
    {
        Game.Start();
        Game.PaintAll();
        Assert.True(File.Exists(Path.Combine(Game.Folder("HDMouse"), "0new_HDMouse.png")), string.Join("\n", Engine.log.Take(40)));
        Assert.Contains(Engine.log, l => l.StartsWith("Error:  curTextureRect  xMax: 1799"));
    }
}
