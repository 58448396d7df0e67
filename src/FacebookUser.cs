public class FacebookUser
{
}
