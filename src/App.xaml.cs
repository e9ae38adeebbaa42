using System.Windows;

namespace SimPad_Audio_Editor
{
    public partial class App : Application
    {
    }
}
