/*
 * Static helpers that turn native model-core values into managed ones. Strings go through
 * StringInteropHelper, structs are dereferenced and handed to managed constructors, and annotation
 * pointers go to each class's FromNative. It also writes a Guid into a native unique-id struct in
 * big-endian field order and converts between DateTime and floating seconds counted from the epoch
 * in one shared static field. Each pointer argument is dereferenced or passed on, so callers must
 * supply valid native memory.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using std;
using GARTARO.ModelCore;
using GARTARO.C1.Common;


namespace ModelCoreWrapper
{
    internal partial class MarshallingHelper
    {
        #region Private Variables

        /// <summary>
        /// DateTimeKind is Unspecified, so the conversions below apply no time-zone shift.
        /// </summary>
        private static DateTime m_epochTimeStart = new DateTime(1970, 1, 1);

        #endregion

        #region Private Properties

        /// <summary>
        /// Returns a DateTime that references the Unix epoch time.
        /// </summary>
        private static DateTime EpochTimeStart
        {
            get
            {
                return m_epochTimeStart;
            }
        }
        #endregion

        #region Public Methods

        unsafe public static string NativeStringToManagedString(std.StdString* argString)
        {
            return StringInteropHelper.NativeStringToManagedString(argString);
        }

        unsafe public static String NativeCStringToManagedString(sbyte* argString)
        {
            return StringInteropHelper.NativeStringToManagedString(argString);
        }

        /// <summary>
        /// Writes the Guid into caller-owned native memory and returns the same pointer.
        /// </summary>
        public unsafe static UniqueId* ManagedGuidToMcUUID(UniqueId* concreteStruct, Guid argGuid)
        {
            // initialize runs first, and then all 16 bytes are overwritten by the copy below, so
            // concreteStruct must point to at least 16 writable bytes.
            concreteStruct->initialize();

            byte[] outBytes = argGuid.ToByteArray();

            // Guid.ToByteArray stores the first 4-byte field and the next two 2-byte fields
            // little-endian; each is read, swapped with HostToNetworkOrder and written back,
            // giving the text-form byte order on a little-endian host. For
            // 00112233-4455-6677-8899-aabbccddeeff the bytes 33 22 11 00 55 44 77 66 88 99 become
            // 00 11 22 33 44 55 66 77 88 99; the last eight bytes are already in that order.
            int data1 = BitConverter.ToInt32(outBytes, 0);
            data1 = IPAddress.HostToNetworkOrder(data1);
            var baF = BitConverter.GetBytes(data1);

            for (int i = 0; i < 4; i++)
                outBytes[i] = baF[i];

            var data2 = BitConverter.ToInt16(outBytes, 4);
            data2 = IPAddress.HostToNetworkOrder(data2);
            var baE = BitConverter.GetBytes(data2);

            for (int i = 4; i < 6; i++)
                outBytes[i] = baE[i - 4];

            var data3 = BitConverter.ToInt16(outBytes, 6);
            data3 = IPAddress.HostToNetworkOrder(data3);
            var baD = BitConverter.GetBytes(data3);

            for (int i = 6; i < 8; i++)
                outBytes[i] = baD[i - 6];

            var testMarshal = new IntPtr(concreteStruct);


            // Copies exactly 16 bytes to the struct's address.
            Marshal.Copy(outBytes, 0, testMarshal, 16);

            return concreteStruct;
        }

        /// <summary>
        /// Converts a double value from seconds to a DateTime structure.
        /// </summary>
        /// <param name="argSeconds">
        /// Double containing the time to convert.
        /// </param>
        /// <returns>
        /// A DateTime containing the equivalent time.
        /// </returns>
        public static DateTime DoubleSecondsToDateTime(double argSeconds)
        {
            // Seconds may be fractional or negative, e.g. 86400 gives one day after the epoch and
            // -3600 one hour before it.
            return EpochTimeStart.AddSeconds(argSeconds);
        }

        /// <summary>
        /// Converts a DateTime structure to a double value representing the
        /// elapsed time since the epoch (1/1-1970) in seconds.
        /// </summary>
        /// <param name="argDateTime">The DateTime structure to convert</param>
        /// <returns>Double containing the value of the timespan.</returns>
        public static double DateTimeToDoubleSeconds(DateTime argDateTime)
        {
            // Subtract ignores DateTimeKind, so a local or UTC value is measured from the epoch as
            // written, with no time-zone conversion.
            TimeSpan lTimeSinceEpochStart = argDateTime.Subtract(EpochTimeStart);
            return lTimeSinceEpochStart.TotalSeconds;
        }

        public unsafe static ScalingParameter1 ScalingParameter1NativeToManaged(GARTARO.ModelCore.ScalingParameter1* argParam)
        {
            // The native struct is copied by value into the managed constructor; a null argParam
            // fails on dereference.
            var result = new ScalingParameter1(*argParam);
            return result;
        }

        public unsafe static ScalingParameter2 ScalingParameter2NativeToManaged(GARTARO.ModelCore.ScalingParameter2* argParam)
        {
            var result = new ScalingParameter2(*argParam);
            return result;
        }

        public unsafe static ImmutablePoint CreateImmutablePoint(GARTARO.ModelCore.Point* argPoint)
        {
            var result = new ImmutablePoint(*argPoint);
            return result;
        }

        public unsafe static CropRectangle CreateCropRectangle(GARTARO.ModelCore.Crop* argCrop)
        {
            var result = new CropRectangle(*argCrop);
            return result;
        }

        public unsafe static ColorCorrectionList CreateMcColorCorrectionList(GARTARO.ModelCore.ColorCorrectionList* argList)
        {
            return new ColorCorrectionList(argList);
        }

        public unsafe static GARTARO.C1.Common.ColorRGB CreateColorRGB(GARTARO.ModelCore.RGB* argRgb)
        {
            var result = new GARTARO.C1.Common.ColorRGB(argRgb);
            return result;
        }

        /// <summary>
        /// Thin forwarders to the FromNative factories, grouped with the other native-to-managed
        /// conversions.
        /// </summary>
        unsafe public static Annotations AnnotationsNativeToManaged(GARTARO.ModelCore.Annotations* nativeAnnotations)
        {
            return Annotations.FromNative(nativeAnnotations); 
        }

        unsafe public static AnnotationsLine AnnotationsLineNativeToManaged(GARTARO.ModelCore.Annotations.Line* nativeAnnotationsLine)
        {
            return AnnotationsLine.FromNative(nativeAnnotationsLine);
        }

        unsafe public static AnnotationsNote AnnotationsNoteNativeToManaged(GARTARO.ModelCore.Annotations.Note* nativeAnnotationsNote)
        {
            return AnnotationsNote.FromNative(nativeAnnotationsNote);
        }

        #endregion
    }
}
