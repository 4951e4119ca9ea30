namespace Esnek.BLL
{
    /// <summary>
    /// Names of the application's model that code looks up through EsnekUtil.driver.
    /// </summary>
    public enum EsnekApplicationModelPaths
    {
        UsersRole
    }

    /// <summary>
    /// Gives the value a model path stands for: UsersRole is the role of the site's editing users,
    /// "Users", the role SharedControlFactoryHandler checks for the same users.
    /// </summary>
    public class EsnekModelDriver
    {
        public string GetModelPath(EsnekApplicationModelPaths path)
        {
            switch (path)
            {
                case EsnekApplicationModelPaths.UsersRole:
                    return "Users";
            }
            return null;
        }
    }

    public static class EsnekUtil
    {
        public static readonly EsnekModelDriver driver = new EsnekModelDriver();
    }
}
