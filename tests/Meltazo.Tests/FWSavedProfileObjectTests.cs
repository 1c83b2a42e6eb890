/*
 * Checks how an FWSavedProfileObject keeps a firmware profile effect under a control ID and turns
 * its raw bytes into text. EffectText stores one effect under THXSurroundValue and reads it back,
 * so each assertion changes only the type tag and the byte array. A lookup of an ID that was never
 * added returns false and leaves the ref string as it was.
 */
using System;
using Meltazo;
using VellaZa;
using Xunit;

namespace Meltazo.Tests
{
    public class FWSavedProfileObjectTests
    {
        /// <summary>
        /// Asserts that the read succeeds, so a test using it fails here, not at the string
        /// comparison, if the effect was not found.
        /// </summary>
        private static string EffectText(uint AParamType, byte[] AValue)
        {
            FWSavedProfileObject profile = new FWSavedProfileObject();
            stEffectsParamDetail detail = new stEffectsParamDetail { ParamType = AParamType, ParamValue = AValue };
            profile.AddFWSavedProfileEffect(MeltazoControlID.THXSurroundValue, detail);
            string text = "";
            Assert.True(profile.GetFWSavedProfileEffectValueAsString(MeltazoControlID.THXSurroundValue, ref text));
            return text;
        }

        [Fact]
        public void EffectValueIsShownByItsType()
        {
            Assert.Equal("0.5", EffectText((uint)_etParamType.eParamType_Float, BitConverter.GetBytes(0.5f)));
            Assert.Equal("67", EffectText((uint)_etParamType.eParamType_Dword, BitConverter.GetBytes(67)));
            // A type tag of 7 with the same bytes as the Dword case yields "0", so the text
            // depends on the tag and not on the bytes alone.
            Assert.Equal("0", EffectText(7, BitConverter.GetBytes(67)));
        }

        [Fact]
        public void EffectOfAnotherIdIsNotFound()
        {
            FWSavedProfileObject profile = new FWSavedProfileObject();
            string text = "kept";
            Assert.False(profile.GetFWSavedProfileEffectValueAsString(MeltazoControlID.THXBassValue, ref text));
            Assert.Equal("kept", text);
        }
    }
}
