/*
 * Tests the naming settings inside a fresh random temp folder that the constructor creates and
 * Dispose deletes. xUnit builds a new instance for each test, so the constructor also resets the
 * static style and custom name, which would otherwise carry over from earlier tests.
 */
using System;
using System.IO;
using GaldeTia;
using GaldeTia.NameRule;
using Xunit;

namespace GaldeTia.Tests
{
    // NameConfigHelper keeps its settings in static fields: its tests stay in this one class.
    public class NameConfigHelperTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public NameConfigHelperTests()
        {
            Directory.CreateDirectory(_dir);
            NameConfigHelper._nNameStyle = 1;
            NameConfigHelper._strCustom = "";
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void GetName_FollowsTheChosenStyle()
        {
            string path = Path.Combine(_dir, "holiday.jpg");
            File.WriteAllText(path, "x");
            // A fixed last-write time makes the style 2 name predictable: 2013-05-06 07:08:09
            // gives "20130506070809", with local time on both sides.
            File.SetLastWriteTime(path, new DateTime(2013, 5, 6, 7, 8, 9));
            Photo photo = new Photo(path);

            NameConfigHelper._nNameStyle = 1;
            // Style 1 returns the argument "trip", not _strCustom, which is empty here.
            Assert.Equal("trip", NameConfigHelper.GetName("trip", photo));
            NameConfigHelper._nNameStyle = 2;
            Assert.Equal("20130506070809", NameConfigHelper.GetName("trip", photo));
            NameConfigHelper._nNameStyle = 3;
            // Style 3 drops both the folder and the ".jpg" extension.
            Assert.Equal("holiday", NameConfigHelper.GetName("trip", photo));
        }

        [Fact]
        public void SaveThenLoad_KeepsStyleAndCustomName()
        {
            NameConfigHelper._nNameStyle = 2;
            // Chinese characters and a space check that text survives the round trip through the
            // file unchanged.
            NameConfigHelper._strCustom = "家庭 photos";
            NameConfigHelper.Save(_dir);

            // Values are reset before Load, so the assertions prove they were read back from the
            // file.
            NameConfigHelper._nNameStyle = 1;
            NameConfigHelper._strCustom = "";
            NameConfigHelper.Load(_dir);

            Assert.Equal(2, NameConfigHelper._nNameStyle);
            Assert.Equal("家庭 photos", NameConfigHelper._strCustom);
        }

        [Fact]
        public void Load_WithoutFile_LeavesTheValues()
        {
            NameConfigHelper._nNameStyle = 3;
            NameConfigHelper._strCustom = "kept";

            // The temp folder holds no NameRule.ini, so Load returns early.
            NameConfigHelper.Load(_dir);

            Assert.Equal(3, NameConfigHelper._nNameStyle);
            Assert.Equal("kept", NameConfigHelper._strCustom);
        }
    }
}
