/*
 * Two facts drive the karaoke and comic page controllers through play, pause, losing and finding
 * the page, and stop or restart. They assert on audio state, strip text, the _Progress shader
 * value and part alpha; Line builds the karaoke's timed lines.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J19 karaoke lyrics and J20 the comic.</summary>
public class NarrationTests : EngineTest
{
    /// <summary>
    /// The third argument goes into pauseAfterString; the value passed is treated as the line's
    /// length.
    /// </summary>
    static StringParametres Line(string text, float start, float length)
    {
        return new StringParametres { stringText = text, stringStartTime = start, pauseAfterString = length };
    }

    [Fact]
    public void KaraokeStripsSweepTheirLinesInTurn()
    {
        var getter = PageScene.Shared();
        var karaoke = PageScene.Build<KaraokeController>(k =>
        {
            // Four lines one second apart: "one" at 0 s, "two" at 1 s, "three" at 2 s and "four"
            // at 3 s.
            k.strParametres = new[] { Line("one", 0f, 1f), Line("two", 1f, 1f), Line("three", 2f, 1f), Line("four", 3f, 1f) };
            k.audioclip.clip = Clip("song", 10f);
            k.audioclip.playOnAwake = false;
        });
        // Nothing sweeps before the song is started, even a line that starts at once.
        Engine.Run(0.2f);
        Assert.Empty(Debug.Errors);
        // PlaySound puts the current line on text1 and the next line on text2, with _Progress at
        // -50 as the unswept start.
        karaoke.PlaySound();
        var strip = getter.text1;
        Assert.True(karaoke.audioclip.isPlaying && karaoke.imgBtn.sprite == karaoke.sprPause);
        Assert.Equal("one", strip.text);
        Assert.Equal("two", getter.text2.text);
        Assert.Equal(-50f, strip.material.GetFloat("_Progress"));
        // After 1 s _Progress has grown; after 2 s text1 holds "three", the line that starts at 2
        // s.
        Engine.Run(1f);
        Assert.True(strip.material.GetFloat("_Progress") > -50f);
        Engine.Run(1f);
        Assert.Equal("three", strip.text);

        // A second PlaySound pauses: sprPlay is shown and _Progress stays frozen through 0.5 s.
        karaoke.PlaySound();
        float frozen = strip.material.GetFloat("_Progress");
        Assert.True(!karaoke.audioclip.isPlaying && karaoke.imgBtn.sprite == karaoke.sprPlay);
        Engine.Run(0.5f);
        Assert.Equal(frozen, strip.material.GetFloat("_Progress"));
        // Losing the page hides the strip; finding it shows the strip again but does not resume a
        // song that was paused beforehand.
        karaoke.OnTrackingLost();
        Assert.False(strip.gameObject.activeSelf);
        karaoke.OnTrackingFound();
        Assert.True(strip.gameObject.activeSelf && !karaoke.audioclip.isPlaying);
        karaoke.PlaySound();
        Assert.True(karaoke.audioclip.isPlaying);
        // Lost while playing: paused, and resumed when the page is back.
        karaoke.OnTrackingLost();
        Assert.False(karaoke.audioclip.isPlaying);
        karaoke.OnTrackingFound();
        Assert.True(karaoke.audioclip.isPlaying && strip.text == "three");
        karaoke.StopSound();
        Assert.False(karaoke.audioclip.isPlaying || strip.gameObject.activeSelf || getter.text2.gameObject.activeSelf);
    }

    [Fact]
    public void ComicPlaysItsPartsInOrderThenOffersRestart()
    {
        // The assertions expect the speech clips under the names part1_en and part2_en.
        SpeechBundle("part1", "part2");
        var comic = PageScene.Build<ComixBehaviour>(c => c.comixContentContainer = new[]
        {
            new ComixContent { imageMaterial = new Material(Shader.Find("Comic")), audioClipName = "part1" },
            new ComixContent { imageMaterial = new Material(Shader.Find("Comic")), audioClipName = "part2" },
        }, typeof(AudioSource));
        var audio = comic.GetComponent<AudioSource>();
        var parts = comic.comixContentContainer;
        // Before See(true) nothing plays, no SpeechButton is shown and part 0 is fully
        // transparent.
        Engine.Run(0.5f);
        Assert.False(audio.isPlaying || Shown("SpeechButton"));
        Assert.Equal(0f, parts[0].imageMaterial.color.a);
        See(true);
        Engine.Run(0.2f);
        Assert.Equal("part1_en", audio.clip.name);
        Assert.True(audio.isPlaying && !comic.restartButton.activeSelf);
        Assert.Equal(0f, parts[1].imageMaterial.color.a);
        // At 1.2 s after See(true), part 0's alpha is partway through its fade; at 2.4 s part 2
        // plays and part 0 is fully opaque.
        Engine.Run(1f);
        Assert.InRange(parts[0].imageMaterial.color.a, 0.3f, 0.95f);
        Engine.Run(1.2f);
        Assert.Equal("part2_en", audio.clip.name);
        Assert.Equal(1f, parts[0].imageMaterial.color.a);
        // A part paused while the page is away does not count as finished.
        See(false);
        Engine.Run(3f);
        Assert.Equal("part2_en", audio.clip.name);
        // 2.2 s after the page is back, part 2 ends and the restart button appears; RestartComix
        // hides it, clears part 0's alpha and starts part 1 again.
        See(true);
        Engine.Run(2.2f);
        Assert.True(comic.restartButton.activeSelf);
        comic.RestartComix();
        Assert.False(comic.restartButton.activeSelf);
        Assert.Equal(0f, parts[0].imageMaterial.color.a);
        Engine.Run(0.1f);
        Assert.Equal("part1_en", audio.clip.name);
    }
}
