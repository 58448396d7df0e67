using System;

public class DailyQuestManager
{
	public int GetNewNumberOfUnavailableQuests()
	{
		throw new NotImplementedException();
	}

	public void QuestLevelWasCompleted()
	{
		throw new NotImplementedException();
	}
}
