[System.Serializable]
public class CollectInfo
{
}
