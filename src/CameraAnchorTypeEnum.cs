public enum CameraAnchorTypeEnum
{
    Active
}
