// Same block as MissionBlockView, used by AchievementView
public class AchievementBlockView : MissionBlockView
{
}
