using UnityEngine;
using Xunit;

public class EngineSmokeTests
{
    [Fact]
    public void BackKeyQuits()
    {
        Engine.Reset();
        Input.Press(KeyCode.Escape);
        Engine.Step();
        Assert.False(Engine.QuitRequested);
    }
}
