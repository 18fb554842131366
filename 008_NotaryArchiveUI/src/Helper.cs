using System.Text.RegularExpressions;
using Autofac;

namespace NotaryArchiveUI
{
    /// <summary>
    /// Holds the container App.OnStartup builds; views and view models resolve through it.
    /// </summary>
    public static class Helper
    {
        private static IContainer _container;

        public static void SetContainer(IContainer container)
        {
            _container = container;
        }

        public static T GetUserControl<T>()
        {
            return _container.Resolve<T>();
        }

        /// <summary>
        /// The number N in btn{N}, btnA{N} or btn{N}Disabled, plus one: btn0 is TemplateType 1.
        /// </summary>
        public static int GetBtnNumberFromName(string name)
        {
            return int.Parse(Regex.Match(name, @"\d+").Value) + 1;
        }
    }
}
