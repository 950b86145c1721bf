namespace Plugin.Sdk.Wpf.Enums;

/// <summary>Поток диалога: текущий (если STA) или отдельный STA.</summary>
public enum ProcessAttachingType
{
    Domain,
    Process,
}
