public class LivesManager
{
}
