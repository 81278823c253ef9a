using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class Example_tests
    {
        [Fact]
        public void Example_writes_every_result_it_names()
        {
            string folder = Helpers.New_folder();
            Helpers.Call(System.Type.GetType("Example.Example, Example"), "Main", null, new object[] { new[] { folder } });

            var names = Directory.GetFiles(folder).Select(Path.GetFileName).ToList();
            foreach (var name in new[] { "grid_result .nc", "grid_rough_result .nc", "grid_laser_pointing_result .nc", "grid_laser_writing_result .nc", "grid_limited_result_2 .nc", "grid.png", "table_result .nc" })
            {
                Assert.Contains(name, names);
            }
            Assert.Contains("M04 S1000", File.ReadAllLines(Path.Combine(folder, "grid_laser_writing_result .nc")));
        }
    }
}
