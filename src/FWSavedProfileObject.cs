/*
 * Holds one saved profile's index fields and flags, plus a list of effect items. Each item pairs a
 * control ID with its raw parameter detail and a text form of that value. AddFWSavedProfileEffect
 * builds the text once, through ConvertParamDetailToString, when the item is added.
 * GetFWSavedProfileEffectValueAsString later reads that stored text back by control ID.
 */
using System;
using System.Xml.Serialization;
using System.Globalization;
using System.Collections.Generic;
using VellaZa;


namespace Meltazo
{
    public class FWSavedProfileObject
    {
        public List<FWSavedProfileEffectItem> EffectItemList;
        public UInt32 ProfileIndex = 0;     // Fixed ProfileIndex from MainIndex & SubIndex
        public UInt32 MainIndex = 0;
        public UInt32 SubIndex = 0;
        public Boolean IsFactoryDefault = true;
        public Boolean IsCustomizable = false;
        public Boolean IsAutoSave = false;
        public int AvatarID = 0;            // AvatarID to be displayed in the main screen in UI
        public Boolean HasInitialized = false;

        public FWSavedProfileObject()
        {
            EffectItemList = new List<FWSavedProfileEffectItem>();
        }

        public void AddFWSavedProfileEffect(MeltazoControlID AID, stEffectsParamDetail AParamDetail)
        {
            // This is a value type filled field by field, so every field must be set before Add,
            // and the list stores a copy.
            FWSavedProfileEffectItem item;

            item.MalCtrlID = AID;
            item.ParamDetail = AParamDetail;
            item.ParamDetailString = ConvertParamDetailToString(AParamDetail);

            EffectItemList.Add(item);
        }

        /// <summary>
        /// Scans the list in order and returns the first item whose control ID matches, so with
        /// duplicate IDs the earliest added wins. On no match it returns false and leaves
        /// AEffectString as passed in.
        /// </summary>
        public Boolean GetFWSavedProfileEffectValueAsString(MeltazoControlID AID, ref String AEffectString)
        {
            int i;
            FWSavedProfileEffectItem effectItem;

            for (i = 0; i < EffectItemList.Count; i++)
            {
                effectItem = EffectItemList[i];
                if (effectItem.MalCtrlID == AID)
                {
                    AEffectString = effectItem.ParamDetailString;
                    return true;
                }
            }

            return false;

        }

        private String ConvertParamDetailToString(stEffectsParamDetail AParamDetail)
        {
            // Bool and UInt share the integer path, and any other parameter type yields "0".
            switch (AParamDetail.ParamType)
            {
                case (uint)etCTSC_SDK_PARAMTYPE.CTSC_SDK_PARAMTYPE_Bool:
                    return ConvertBytesToInt(AParamDetail.ParamValue).ToString();

                case (uint)etCTSC_SDK_PARAMTYPE.CTSC_SDK_PARAMTYPE_UInt:
                    return ConvertBytesToInt(AParamDetail.ParamValue).ToString();

                // Invariant culture keeps a dot as the decimal separator whatever the user's
                // locale, e.g. 0.5 stays "0.5" rather than "0,5".
                case (uint)etCTSC_SDK_PARAMTYPE.CTSC_SDK_PARAMTYPE_Float:
                    return ConvertBytesToFloat(AParamDetail.ParamValue).ToString(CultureInfo.InvariantCulture);

                default:
                    return "0";
            }
              
        }

        /// <summary>
        /// Copies the first four bytes into UnionBytesEffect and returns its float field. An array
        /// shorter than four throws IndexOutOfRangeException, and extra bytes are ignored.
        /// </summary>
        private float ConvertBytesToFloat(byte[] AByteArray)
        {
            UnionBytesEffect b = new UnionBytesEffect();
            b.EffectByte1 = AByteArray[0];
            b.EffectByte2 = AByteArray[1];
            b.EffectByte3 = AByteArray[2];
            b.EffectByte4 = AByteArray[3];
            return b.EffectFloat;
        }
        /// <summary>
        /// Same four-byte copy as ConvertBytesToFloat, but returns the integer field.
        /// </summary>
        private int ConvertBytesToInt(byte[] AByteArray)
        {
            UnionBytesEffect b = new UnionBytesEffect();
            b.EffectByte1 = AByteArray[0];
            b.EffectByte2 = AByteArray[1];
            b.EffectByte3 = AByteArray[2];
            b.EffectByte4 = AByteArray[3];
            return b.EffectInt;
        }

    }


}
