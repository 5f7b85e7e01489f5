using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;
namespace Game.Tests
{
    [Collection("Engine")]
    public class ScratchTests
    {
        readonly ITestOutputHelper o;
        public ScratchTests(ITestOutputHelper o) { this.o = o; }
        [Fact]
        public void World()
        {
            OptionsTests.Load("Dummy", () => { });
            SceneManager.LoadScene("World1");
            Program.Run("seconds 2");
            var c = Brimerel.AudioScripts.OverworldAudioController.main;
            o.WriteLine(c.currentVariant + " " + c.musicVariants[0].volume + " " + c.musicVariants[1].volume);
            var oc = Object.FindObjectOfType<OverworldController>();
            o.WriteLine(oc.transform.position + " ");
            oc.transform.position = new Vector3(300, 0, 0);
            Program.Run("seconds 6");
            o.WriteLine(c.currentVariant + " " + c.musicVariants[0].volume + " " + c.musicVariants[1].volume+ " " + c.musicVariants[2].volume + oc.transform.position);
            o.WriteLine(Program.Dump());
        }
    }
}
