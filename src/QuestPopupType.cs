/// <summary>
/// Four popup kinds numbered from zero; NewQuest is the default value.
/// </summary>
public enum QuestPopupType
{
    NewQuest,
    ObjectiveCompleted,
    ObjectiveFailed,
    QuestCompleted
}
