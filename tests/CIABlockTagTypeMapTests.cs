/*
 * Checks CIABlockTagTypeMap.FindType, which turns a data type name into a TIATypeConversionDef
 * holding its mnemonic, byte size, mapped DATATYPE, writability and, for arrays, dimensions. The
 * cases cover scalar, array, sized and unsized string, and unrecognized type names, plus the name
 * rewriting in TIATagNameHelper.MakeSafeTagName.
 */
using OpennessInterface.TIAPortalUtilities;
using Xunit;

namespace OpennessInterface.Tests
{
    public class CIABlockTagTypeMapTests
    {
        [Fact]
        public void ScalarTypes()
        {
            TIATypeConversionDef tInt = CIABlockTagTypeMap.FindType("Int");
            Assert.Equal("INT", tInt.strMnemonic);
            Assert.Equal(2, tInt.typeSize);
            Assert.Equal(DATATYPE.SHORT, tInt.melvilinType);
            Assert.True(tInt.IsWritable);
            Assert.False(tInt.IsArray);
            Assert.Equal(8, CIABlockTagTypeMap.SizeOfType("LReal"));
            Assert.False(CIABlockTagTypeMap.GetReadWriteAccess("Date_And_Time"));
        }

        [Fact]
        public void ArrayTypes()
        {
            TIATypeConversionDef tBools = CIABlockTagTypeMap.FindType("Array[0..15] of Bool");
            Assert.True(tBools.IsArray);
            Assert.Equal(3, tBools.typeSize);
            Assert.Equal(21, (int)tBools.melvilinType);

            TIATypeConversionDef tReals = CIABlockTagTypeMap.FindType("Array[1..2, -1..3] of Real");
            // Bounds 1..2 and -1..3 give 2 × 5 = 10 Reals, and at 4 bytes each that is the 40
            // asserted.
            Assert.Equal(40, tReals.typeSize);
            Assert.Equal(28, (int)tReals.melvilinType);
            Assert.Equal(2, tReals.Dimensions.Count);
            // Bounds keep their sign as written, so the second dimension is -1..3.
            Assert.Equal(-1, tReals.Dimensions[1].LowerBound);
            Assert.Equal(3, tReals.Dimensions[1].UpperBound);
        }

        [Fact]
        public void StringTypes()
        {
            TIATypeConversionDef tSized = CIABlockTagTypeMap.FindType("String[20]");
            // A sized string takes 2 bytes more than its declared length: 20 characters give 22
            // bytes.
            Assert.Equal(22, tSized.typeSize);
            Assert.Equal(20, tSized.length);
            Assert.True(tSized.IsSizedString);
            Assert.Equal(DATATYPE.EXCELTABLENAME, tSized.melvilinType);

            TIATypeConversionDef tUnsized = CIABlockTagTypeMap.FindType("String");
            // An unsized String counts as 254 characters, again plus 2 bytes.
            Assert.Equal(256, tUnsized.typeSize);
            Assert.Equal(254, tUnsized.length);
            Assert.False(tUnsized.IsSizedString);
        }

        [Fact]
        public void UnknownTypeFallsBack()
        {
            // A type name the map does not know, such as a user type, gets a fixed fallback: 2
            // bytes, UNKNOWN and not writable.
            TIATypeConversionDef tUnknown = CIABlockTagTypeMap.FindType("MyUdt");
            Assert.Equal("Unknown", tUnknown.strMnemonic);
            Assert.Equal(2, tUnknown.typeSize);
            Assert.Equal(DATATYPE.UNKNOWN, tUnknown.melvilinType);
            Assert.False(tUnknown.IsWritable);
        }

        [Fact]
        public void SafeTagNames()
        {
            // In one name, dots and backslashes become dashes and spaces become underscores; with
            // two arguments the first part keeps its dots, only the second is rewritten, and the
            // two are joined with a dot.
            Assert.Equal("A-B_C-D", TIATagNameHelper.MakeSafeTagName("A.B C\\D"));
            Assert.Equal("DB.Sub.x-y", TIATagNameHelper.MakeSafeTagName("DB.Sub", "x.y"));
        }
    }
}
