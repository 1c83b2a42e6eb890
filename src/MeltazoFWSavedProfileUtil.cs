/*
 * Static lookup tables turn a profile's type, main index and sub index into a factory flag, a
 * localized display name and an avatar ID, and turn an avatar ID into its normal or selected
 * image. The name and avatar lookups branch the same way: device profiles versus any other type,
 * then main index, then sub index where a group has variants. The avatar ID from
 * GetFWSavedProfileAvatarIDFromProfileIndex, cast to int, is the input both image methods take.
 * For example, Device 12/1 gives the resStrProfileStadium name, AvatarIDDeviceProfileStadium, and
 * the images ImageAvatarStadium and ImageAvatarStadiumOver.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Media;

using System.Windows;

namespace Meltazo
{
    /// <summary>
    /// Every member is static and reads no instance state, and the public constructor does nothing,
    /// so an instance offers nothing beyond calling the methods on the type.
    /// </summary>
    public class MeltazoFWSavedProfileUtil
    {
        public MeltazoFWSavedProfileUtil()
        {

        }

        /// <summary>
        /// Only AMainIndex decides the result; ASubIndex is accepted but not read. The range check
        /// is inclusive at both ends: 1 and 126 give true, while 0, 127 and 0xFFFFFFFF give false.
        /// So the device indexes 0 and 127, which the name lookup treats as user custom, are not
        /// factory profiles.
        /// </summary>
        public static Boolean GetIsFactoryProfile(UInt32 AMainIndex, UInt32 ASubIndex)
        {
            Boolean returnValue = false;
            if ((AMainIndex > 0) && (AMainIndex <= 126))
            {
                returnValue = true;                 // MainIndex 1~126 are always considered as factory profiles
            }

            return returnValue;
        }
        /// <summary>
        /// Returns a localized resource string chosen by type, main index and sub index, or an
        /// empty string for every combination that no case handles. Any type other than
        /// PROFILETYPEID_Device takes the system branch. The two branches number their categories
        /// differently, so the same main index can name different profiles: main index 6 is
        /// Fatal1ty for a device but RTS for the system.
        /// </summary>
        public static String GetProfileNameByCategoryID(etProfileTypeID AProfileTypeID, UInt32 AMainIndex, UInt32 ASubIndex)
        {
            // This empty default is also the result for unhandled indexes, so callers cannot tell
            // an unknown index apart from case 127, which also yields "".
            String returnValue = "";

            if (AProfileTypeID == etProfileTypeID.PROFILETYPEID_Device)
            {
                switch (AMainIndex)
                {
                    // MeltazoUtil.GetCustomPresetName supplies this name instead of a fixed
                    // resource key, and ASubIndex is ignored.
                    case 0: // User Custom Profile
                        returnValue = MeltazoUtil.GetCustomPresetName();
                        break;

                    case 1: // Device Music Profile
                        returnValue = MeltazoUtil.GetResourceString("resStrProfileMusic");
                        break;

                    case 2: // Device Movie Profile
                        returnValue = MeltazoUtil.GetResourceString("resStrProfileMovie");
                        break;

                    case 3: // Device Game Profile
                        returnValue = MeltazoUtil.GetResourceString("resStrProfileGame");
                        break;

                    // Only sub index 0 is named in this group, as in cases 5, 7 and 8. Any other
                    // sub index leaves the empty default, e.g. Device 4/1 returns "".
                    case 4: // Device Avdenture and Action
                        switch (ASubIndex)
                        {
                            case 0: // Group Profile
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileAdventureAndAction");
                                break;
                        }
                        break;
                    case 5: // Device DrivingSimulation
                        switch (ASubIndex)
                        {
                            case 0: // Group Profile
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileDrivingSimulation");
                                break;
                        }
                        break;
                    // Cases 1, 2, 3, 6, 9, 10 and 11 give one name per main index, whatever
                    // ASubIndex is.
                    case 6: // Device Fatal1ty
                        returnValue = MeltazoUtil.GetResourceString("resStrProfileFatal1ty");
                        break;

                    case 7: // Device FPS
                        switch (ASubIndex)
                        {
                            case 0: // Group Profile
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileFirstPersonShooter");
                                break;
                        }
                        break;
                    case 8: // Device RTS
                        switch (ASubIndex)
                        {
                            case 0: // Group Profile
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileRealTimeStrategy");
                                break;
                        }
                        break;
                    case 9: // Device Default
                        returnValue = MeltazoUtil.GetResourceString("resStrPresetDefault");
                        break;
                    case 10: // Device Voice
                        returnValue = MeltazoUtil.GetResourceString("resStrProfileVoice");
                        break;
                    case 11: // Device Effects Off
                        returnValue = MeltazoUtil.GetResourceString("resStrProfileEffectsOff");
                        break;
                    // Two variants share main index 12: sub 0 gives the Sports string and sub 1
                    // the Stadium string, while sub 2 or higher returns "".
                    case 12: // Sports (2 variations)
                        switch (ASubIndex)
                        {
                            case 0: // Sports
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileSports");
                                break;
                            case 1: // Stadium
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileStadium");
                                break;
                        }
                        break;

                    // Returns the same empty string as an unmatched index, so no name for this
                    // profile comes from this method.
                    case 127: // User Custom Profile
                        returnValue = "";
                        break;
                    // 0xFFFFFFFF is the largest UInt32 value, so it cannot clash with the small
                    // indexes handled above.
                    case 0xFFFFFFFF: // Undefined
                        returnValue = MeltazoUtil.GetResourceString("resStrUnknown");
                        break;
                }
            }
            else // etProfileTypeID.PROFILETYPEID_System
            {
                // Within each system group, sub index 0 names the group itself and 1 to 4 name its
                // members. Sub indexes above 4 return "".
                switch (AMainIndex)
                {
                    // Cases here are listed as 3, 1, 2, then 65 and 66; a switch on constants
                    // matches by value, so the listing order has no effect.
                    case 3: // SystemWide Gaming
                        switch (ASubIndex)
                        {
                            case 0: // Group Profile
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileGroupGaming");
                                break;
                            case 1: // Scout Mode
                                returnValue = MeltazoUtil.GetResourceString("resStrProfilePositionalAudio");
                                break;
                            case 2: // Cinematic Action
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileCinematicAction");
                                break;
                            case 3: // Stadium Surround                               
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileStadiumSurround");
                                break;
                            case 4: // Clear Comms
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileClearComms");
                                break;
                        }
                        break;

                    case 1: // SystemWide Movie
                        switch (ASubIndex)
                        {
                            case 0: // Group Profile
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileGroupMovies");
                                break;
                            case 1: // Dynamic Boost
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileDynamicBoost");
                                break;
                            case 2: // Night Mode
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileNightMode");
                                break;
                            case 3: // Loud Mode
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileLoudMode");
                                break;
                            case 4: // Clear Dialog
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileClearDialog");
                                break;
                        }
                        break;

                    case 2: // SystemWide Music
                        switch (ASubIndex)
                        {
                            case 0: // Group Profile
                                // This uses the same resource key as device main index 1, so the
                                // system music group and the device music profile show the same
                                // text.
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileMusic");
                                break;
                            case 1: // Warm Sound
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileWarmSound");
                                break;
                            case 2: // Vocal Purity
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileVocalPurity");
                                break;
                            // The resStrProfileSBXDefault resource, not a key named after the
                            // label in the comment, decides the text shown for sub index 3.
                            case 3: // Booming Bass
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileSBXDefault");
                                break;
                            case 4: // Smart Volume
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileSmartVolume");
                                break;
                        }
                        break;

                    case 65: // SystemWide Communication
                        switch (ASubIndex)
                        {
                            case 0: // Group Profile
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileGroupCommunication");
                                break;
                            case 1: // Voice Call
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileVoiceCall");
                                break;
                            case 2: // Voice Focus
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileVoiceFocus");
                                break;
                            case 3: // Voice Recognition
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileVoiceRecognition");
                                break;
                            case 4: // Voice FX
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileVoiceFX");
                                break;
                        }
                        break;
                    case 66: // SystemWide Karaoke
                        switch (ASubIndex)
                        {
                            case 0: // Group Profile
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileGroupKaraoke");
                                break;
                            case 1: // Karaoke
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileKaraoke");
                                break;
                            case 2: // Chat
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileChat");
                                break;
                            case 3: // Broadcast
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileBroadcast");
                                break;
                            case 4: // Recording
                                returnValue = MeltazoUtil.GetResourceString("resStrProfileRecording");
                                break;
                        }
                        break;
                    // Cases 4 to 7 ignore ASubIndex and reuse the device resource keys, but system
                    // 6 is RTS and 7 is FPS, whereas for a device 7 is FPS and 8 is RTS.
                    case 4: // Adventure and Action
                        returnValue = MeltazoUtil.GetResourceString("resStrProfileAdventureAndAction");
                        break;
                    case 5: // DrivingSimulation
                        returnValue = MeltazoUtil.GetResourceString("resStrProfileDrivingSimulation");
                        break;
                    case 7: // FPS
                        returnValue = MeltazoUtil.GetResourceString("resStrProfileFirstPersonShooter");
                        break;
                    case 6: // RTS
                        returnValue = MeltazoUtil.GetResourceString("resStrProfileRealTimeStrategy");
                        break;
                }

            }

            // Every branch falls through to this single return, carrying either a resource string
            // or the empty default.
            return returnValue;
        }

        /// <summary>
        /// Picks the etProfileAvatarID for a profile, using the same type split as the name lookup.
        /// Unlike the name lookup, the device branch gives every unmatched main index a value
        /// through its default. Device profiles ignore ASubIndex except under main index 12. System
        /// profiles return AvatarIDUndefined for group rows (sub 0), for all karaoke entries, for
        /// unknown sub indexes and for any main index with no case.
        /// </summary>
        public static etProfileAvatarID GetFWSavedProfileAvatarIDFromProfileIndex(etProfileTypeID AProfileTypeID, UInt32 AMainIndex, UInt32 ASubIndex)
        {
            // This starting value is kept only when the system branch meets a main index it has no
            // case for, e.g. System 64 returns AvatarIDUndefined. The device branch always
            // overwrites it.
            etProfileAvatarID returnAvatarID = etProfileAvatarID.AvatarIDUndefined;

            // Device is the only type tested; every other etProfileTypeID value takes the system
            // branch below.
            if (AProfileTypeID == etProfileTypeID.PROFILETYPEID_Device)
            {
                switch (AMainIndex)
                {
                    // User custom device profiles get AvatarIDDeviceProfileUndefined, which
                    // differs from the AvatarIDDeviceProfileUnknown used for 127 and unmatched
                    // values. Both still resolve to ImageAvatarCustom and ImageAvatarCustomOver in
                    // the image lookups.
                    case 0: // User Custom Profile
                        returnAvatarID = etProfileAvatarID.AvatarIDDeviceProfileUndefined;
                        break;

                    case 1: // Device Music Profile
                        returnAvatarID = etProfileAvatarID.AvatarIDDeviceProfileMusic;
                        break;

                    case 2: // Device Movie Profile
                        returnAvatarID = etProfileAvatarID.AvatarIDDeviceProfileMovie;
                        break;

                    case 3: // Device Game Profile
                        returnAvatarID = etProfileAvatarID.AvatarIDDeviceProfileGame;
                        break;

                    // For main indexes 4, 5, 7 and 8, any sub index gives the group avatar,
                    // whereas the name lookup names only sub index 0. So Device 4/2 has an avatar
                    // but an empty name.
                    case 4: // Device Avdenture and Action
                        returnAvatarID = etProfileAvatarID.AvatarIDDeviceProfileActionAndAdventure;
                        break;

                    case 5: // Device DrivingSimulation
                        returnAvatarID = etProfileAvatarID.AvatarIDDeviceProfileDrivingSimulation;
                        break;

                    case 6: // Device Fatal1ty
                        returnAvatarID = etProfileAvatarID.AvatarIDDeviceProfileFatal1ty;
                        break;

                    case 7: // Device FPS
                        returnAvatarID = etProfileAvatarID.AvatarIDDeviceProfileFirstPersonShooter;
                        break;

                    case 8: // Device RTS
                        returnAvatarID = etProfileAvatarID.AvatarIDDeviceProfileRealTimeStrategy;
                        break;

                    case 9: // Device Default
                        returnAvatarID = etProfileAvatarID.AvatarIDDeviceProfileDefault;
                        break;

                    case 10: // Device Voice
                        returnAvatarID = etProfileAvatarID.AvatarIDDeviceProfileVoice;
                        break;

                    case 11: // Device Effects Off
                        returnAvatarID = etProfileAvatarID.AvatarIDDeviceProfileEffectsOff;
                        break;

                    // Subs 0 and 1 map as in the name lookup, while other subs fall to
                    // AvatarIDDeviceProfileUnknown rather than an empty result.
                    case 12:
                        switch (ASubIndex)
                        {
                            case 0: // Sports
                                returnAvatarID = etProfileAvatarID.AvatarIDDeviceProfileSports;
                                break;
                            case 1: // Stadium
                                returnAvatarID = etProfileAvatarID.AvatarIDDeviceProfileStadium;
                                break;
                            default:
                                returnAvatarID = etProfileAvatarID.AvatarIDDeviceProfileUnknown;
                                break;
                        }
                        break;

                    // This gives the same result as the default below, so 127 and 0xFFFFFFFF both
                    // end as AvatarIDDeviceProfileUnknown.
                    case 127: // User Custom Profile
                        returnAvatarID = etProfileAvatarID.AvatarIDDeviceProfileUnknown;
                        break;
                    default: // Undefined
                        returnAvatarID = etProfileAvatarID.AvatarIDDeviceProfileUnknown;
                        break;
                }
            }
            else // (AProfileTypeID == etProfileTypeID.PROFILETYPEID_System)
            {
                switch (AMainIndex)
                {
                    case 3: // SystemWide Gaming
                        switch (ASubIndex)
                        {
                            // Group rows get AvatarIDUndefined, which the normal image lookup
                            // draws as ImageAvatarCustom.
                            case 0: // Group Profile
                                returnAvatarID = etProfileAvatarID.AvatarIDUndefined;
                                break;
                            case 1: // Scout Mode
                                returnAvatarID = etProfileAvatarID.AvatarIDGamingScoutMode;
                                break;
                            case 2: // Cinematic Action
                                returnAvatarID = etProfileAvatarID.AvatarIDGamingCinematicAction;
                                break;
                            case 3: // Stadium Surround
                                returnAvatarID = etProfileAvatarID.AvatarIDGamingStadiumSurround;
                                break;
                            case 4: // Clear Comms
                                returnAvatarID = etProfileAvatarID.AvatarIDGamingClearComms;
                                break;
                            default:
                                returnAvatarID = etProfileAvatarID.AvatarIDUndefined;
                                break;
                        }
                        break;

                    case 1: // SystemWide Movie
                        switch (ASubIndex)
                        {
                            case 0: // Group Profile
                                returnAvatarID = etProfileAvatarID.AvatarIDUndefined;
                                break;
                            case 1: // Dynamic Boost
                                returnAvatarID = etProfileAvatarID.AvatarIDMovieDynamicBoost;
                                break;
                            case 2: // Night Mode
                                returnAvatarID = etProfileAvatarID.AvatarIDMovieNightMode;
                                break;
                            case 3: // Loud Mode
                                returnAvatarID = etProfileAvatarID.AvatarIDMovieLoudMode;
                                break;
                            case 4: // Clear Dialog
                                returnAvatarID = etProfileAvatarID.AvatarIDMovieClearDialog;
                                break;
                            default:
                                returnAvatarID = etProfileAvatarID.AvatarIDUndefined;
                                break;
                        }
                        break;

                    case 2: // SystemWide Music
                        switch (ASubIndex)
                        {
                            case 0: // Group Profile
                                returnAvatarID = etProfileAvatarID.AvatarIDUndefined;
                                break;

                            case 1: // Warm Sound
                                returnAvatarID = etProfileAvatarID.AvatarIDMusicWarmSound;
                                break;
                            case 2: // Vocal Purity
                                returnAvatarID = etProfileAvatarID.AvatarIDMusicVocalPurity;
                                break;
                            case 3: // Booming Bass
                                // Booming Bass maps to AvatarIDMusicExplosiveBass, which the image
                                // lookup draws as ImageAvatarBoomingBass.
                                returnAvatarID = etProfileAvatarID.AvatarIDMusicExplosiveBass;
                                break;
                            case 4: // Smart Volume
                                returnAvatarID = etProfileAvatarID.AvatarIDMusicSmartVolume;
                                break;
                            default:
                                returnAvatarID = etProfileAvatarID.AvatarIDUndefined;
                                break;
                        }
                        break;

                    case 65: // SystemWide Communication
                        switch (ASubIndex)
                        {
                            case 0: // Group Profile
                                returnAvatarID = etProfileAvatarID.AvatarIDUndefined;
                                break;
                            // Voice Call maps to the CommunicationGroupChat ID, which the image
                            // lookup draws as ImageAvatarVoiceCall.
                            case 1: // Voice Call
                                returnAvatarID = etProfileAvatarID.AvatarIDCommunicationGroupChat;
                                break;
                            case 2: // Voice Focus
                                returnAvatarID = etProfileAvatarID.AvatarIDCommunicationVoiceFocus;
                                break;
                            case 3: // Voice Recognition
                                returnAvatarID = etProfileAvatarID.AvatarIDCommunicationVoiceRecognition;
                                break;
                            case 4: // Voice FX
                                returnAvatarID = etProfileAvatarID.AvatarIDCommunicationVoiceFX;
                                break;
                            default:
                                returnAvatarID = etProfileAvatarID.AvatarIDUndefined;
                                break;
                        }
                        break;
                    // Every karaoke entry, named or not, gets AvatarIDUndefined, so all of them
                    // show the custom image even though the name lookup gives them distinct names.
                    case 66: // SystemWide Karaoke
                        switch (ASubIndex)
                        {
                            case 0: // Group Profile
                                returnAvatarID = etProfileAvatarID.AvatarIDUndefined;
                                break;
                            case 1: // Karaoke
                                returnAvatarID = etProfileAvatarID.AvatarIDUndefined;
                                break;
                            case 2: // Chat
                                returnAvatarID = etProfileAvatarID.AvatarIDUndefined;
                                break;
                            case 3: // Broadcast
                                returnAvatarID = etProfileAvatarID.AvatarIDUndefined;
                                break;
                            case 4: // Recording
                                returnAvatarID = etProfileAvatarID.AvatarIDUndefined;
                                break;
                            default:
                                returnAvatarID = etProfileAvatarID.AvatarIDUndefined;
                                break;
                        }
                        break;
                    // System 4 to 7 reuse device avatar IDs in the same order as the name lookup:
                    // System 6 gives the RTS avatar and 7 the FPS avatar.
                    case 4: // Adventure and Action
                        returnAvatarID = etProfileAvatarID.AvatarIDDeviceProfileActionAndAdventure;
                        break;
                    case 5: // DrivingSimulation
                        returnAvatarID = etProfileAvatarID.AvatarIDDeviceProfileDrivingSimulation;
                        break;
                    case 7: // FPS
                        returnAvatarID = etProfileAvatarID.AvatarIDDeviceProfileFirstPersonShooter;
                        break;
                    case 6: // RTS
                        returnAvatarID = etProfileAvatarID.AvatarIDDeviceProfileRealTimeStrategy;
                        break;
                }

            }

            // The device branch always assigns here through its default, and the system branch may
            // leave the starting AvatarIDUndefined.
            return returnAvatarID;
        }

        /// <summary>
        /// Casts any int to etProfileAvatarID without a range check, and values with no case fall
        /// through to the custom image after the switch. Several IDs share ImageAvatarCustom:
        /// Undefined, DeviceProfileUndefined, Game, Fatal1ty, Voice, EffectsOff and Unknown. The
        /// resource returned by GetResourceImageBrush is passed back as an ImageSource.
        /// </summary>
        public static ImageSource GetFWSavedProfileAvatarImageSource(int AAvatarID)
        {

            switch ((etProfileAvatarID)AAvatarID)
            {
                case etProfileAvatarID.AvatarIDUndefined: // Undefined
                     return MeltazoUtil.GetResourceImageBrush ("ImageAvatarCustom");
                case etProfileAvatarID.AvatarIDMovieDynamicBoost: // MovieDynamicBoost
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarDynamicBoost");
                case etProfileAvatarID.AvatarIDMovieNightMode: // MovieNightMode
                    // Image keys differ from the ID names for several entries, e.g. NightMode
                    // draws ImageAvatarVolumeEqualizer and LoudMode draws
                    // ImageAvatarVolumeAmplifier; the key, not the ID name, picks the picture.
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarVolumeEqualizer");
                case etProfileAvatarID.AvatarIDMovieLoudMode: // MovieLoudMode
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarVolumeAmplifier");
                case etProfileAvatarID.AvatarIDMovieClearDialog: // MovieClearDialog
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarClearDialog");
                case etProfileAvatarID.AvatarIDMusicWarmSound: // MusicWarmSound
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarWarmSound");
                case etProfileAvatarID.AvatarIDMusicVocalPurity: // MusicVocalPurity
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarVocalPurity");
                case etProfileAvatarID.AvatarIDMusicExplosiveBass: // MusicExplosiveBass
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarBoomingBass");
                case etProfileAvatarID.AvatarIDMusicSmartVolume: // MusicSmartVolume
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarAdaptiveVolume");
                case etProfileAvatarID.AvatarIDGamingScoutMode: // GamingScoutMode
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarPositionalAudio");
                case etProfileAvatarID.AvatarIDGamingCinematicAction: // GamingCinematicAction
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarCinematicAction");
                case etProfileAvatarID.AvatarIDGamingStadiumSurround: // GamingStadiumSurround
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarStadiumSurround");
                case etProfileAvatarID.AvatarIDGamingClearComms: // GamingClearComms
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarClearComms");
                case etProfileAvatarID.AvatarIDCommunicationGroupChat: // CommunicationGroupChat
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarVoiceCall");
                case etProfileAvatarID.AvatarIDCommunicationVoiceFocus: // CommunicationVoiceFocus
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarNoiseElimination");
                case etProfileAvatarID.AvatarIDCommunicationVoiceRecognition: // CommunicationVoiceRecognition
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarSpeechToText");
                case etProfileAvatarID.AvatarIDCommunicationVoiceFX: // CommunicationVoiceFX
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarVoiceMorph");
                case etProfileAvatarID.AvatarIDDeviceProfileUndefined: // DeviceProfileUndefined
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarCustom");
                case etProfileAvatarID.AvatarIDDeviceProfileMusic: // DeviceProfileMusic
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarMusic");
                case etProfileAvatarID.AvatarIDDeviceProfileMovie: // DeviceProfileMovie
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarMovie");
                case etProfileAvatarID.AvatarIDDeviceProfileGame: // DeviceProfileGame
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarCustom");
                case etProfileAvatarID.AvatarIDDeviceProfileActionAndAdventure: // DeviceProfileActionAndAdventure
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarSword");
                case etProfileAvatarID.AvatarIDDeviceProfileDrivingSimulation: // DeviceProfileDrivingSimulation
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarWheel");
                case etProfileAvatarID.AvatarIDDeviceProfileFatal1ty: // DeviceProfileFatal1ty
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarCustom");
                case etProfileAvatarID.AvatarIDDeviceProfileFirstPersonShooter: // DeviceProfileFirstPersonShooter
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarSniper");
                case etProfileAvatarID.AvatarIDDeviceProfileRealTimeStrategy: // DeviceProfileRealTimeStrategy
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarMap");
                case etProfileAvatarID.AvatarIDDeviceProfileDefault: // DeviceProfileDefault
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarDefault");
                case etProfileAvatarID.AvatarIDDeviceProfileVoice: // DeviceProfileVoice
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarCustom");
                case etProfileAvatarID.AvatarIDDeviceProfileEffectsOff: // DeviceProfileEffectsOff
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarCustom");
                case etProfileAvatarID.AvatarIDDeviceProfileSports: // DeviceProfileSports
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarSports");
                case etProfileAvatarID.AvatarIDDeviceProfileStadium: // DeviceProfileStadium
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarStadium");
                case etProfileAvatarID.AvatarIDDeviceProfileUnknown: // DeviceProfileUnknown
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarCustom");
            }

            // This is the fallback for any ID without a case, and it gives the same image as
            // AvatarIDUndefined.
            return MeltazoUtil.GetResourceImageBrush("ImageAvatarCustom"); // Undefined
        }

        /// <summary>
        /// Selected-state counterpart of GetFWSavedProfileAvatarImageSource, using the "Over" keys,
        /// but only device-profile avatar IDs have cases. Every system avatar ID (movie, music,
        /// gaming, communication), AvatarIDUndefined and AvatarIDDeviceProfileUndefined fall
        /// through to ImageAvatarCustomOver. E.g. AvatarIDMovieDynamicBoost draws
        /// ImageAvatarDynamicBoost normally but ImageAvatarCustomOver when selected.
        /// </summary>
        public static ImageSource GetFWSavedProfileAvatarImageSource_Selected(int AAvatarID)
        {

            switch ((etProfileAvatarID)AAvatarID)
            {
                // Each case uses the normal lookup's key plus "Over", e.g. ImageAvatarMusic
                // becomes ImageAvatarMusicOver. Game, Fatal1ty, Voice, EffectsOff and Unknown all
                // use ImageAvatarCustomOver, matching their custom normal image.
                case etProfileAvatarID.AvatarIDDeviceProfileMusic: // DeviceProfileMusic
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarMusicOver");
                case etProfileAvatarID.AvatarIDDeviceProfileMovie: // DeviceProfileMovie
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarMovieOver");
                case etProfileAvatarID.AvatarIDDeviceProfileGame: // DeviceProfileGame
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarCustomOver");
                case etProfileAvatarID.AvatarIDDeviceProfileActionAndAdventure: // DeviceProfileActionAndAdventure
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarSwordOver");
                case etProfileAvatarID.AvatarIDDeviceProfileDrivingSimulation: // DeviceProfileDrivingSimulation
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarWheelOver");
                case etProfileAvatarID.AvatarIDDeviceProfileFatal1ty: // DeviceProfileFatal1ty
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarCustomOver");
                case etProfileAvatarID.AvatarIDDeviceProfileFirstPersonShooter: // DeviceProfileFirstPersonShooter
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarSniperOver");
                case etProfileAvatarID.AvatarIDDeviceProfileRealTimeStrategy: // DeviceProfileRealTimeStrategy
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarMapOver");
                case etProfileAvatarID.AvatarIDDeviceProfileDefault: // DeviceProfileDefault
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarDefaultOver");
                case etProfileAvatarID.AvatarIDDeviceProfileVoice: // DeviceProfileVoice
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarCustomOver");
                case etProfileAvatarID.AvatarIDDeviceProfileEffectsOff: // DeviceProfileEffectsOff
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarCustomOver");
                case etProfileAvatarID.AvatarIDDeviceProfileSports: // DeviceProfileSports
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarSportsOver");
                case etProfileAvatarID.AvatarIDDeviceProfileStadium: // DeviceProfileStadium
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarStadiumOver");
                case etProfileAvatarID.AvatarIDDeviceProfileUnknown: // DeviceProfileUnknown
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarCustomOver");
            }

            // This is the default for every ID without a case above, including all system avatar
            // IDs.
            return MeltazoUtil.GetResourceImageBrush("ImageAvatarCustomOver"); // Undefined
        }

    }

}
