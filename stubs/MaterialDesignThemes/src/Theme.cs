// Stand-in for MaterialDesignThemes' Theme (package not served here): the client imports it with
// `using static` and calls none of its members.
namespace MaterialDesignThemes.Wpf;

public class Theme
{
}
