// Stand-in for the enums of the DTK plate engine's COM interop (DTKANPRLib): the licensed native
// engine is not in the repo. Only the names the callers (001, 011) use.
namespace DTKANPRLib
{
    public enum ConfidenceLevelEnum
    {
        CL_Unknown,
        CL_Poor,
        CL_Fair,
        CL_Moderate,
        CL_Good,
        CL_Excellent
    }

    public enum LicenseTypeEnum
    {
        LT_Undefined,
        LT_Developer,
        LT_DeveloperSIM,
        LT_Runtime,
        LT_Runtime2,
        LT_RuntimeSIM,
        LT_URuntime,
        LT_URuntimeSIM
    }

    public enum PreciseModeEnum
    {
        PM_Normal,
        PM_Mode1,
        PM_Mode2,
        PM_Mode3,
        PM_Night
    }

    public enum PlateColorSchemaEnum
    {
        PCS_Unknown,
        PCS_BlackOnWhite,
        PCS_WhiteOnBlack,
        PCS_All
    }

    public enum ImageContrastLevelEnum
    {
        ICL_Unknown,
        ICL_Low,
        ICL_Medium,
        ICL_High
    }
}
