/*
 * Defines two user kinds whose fixed numeric values are not sequential.
 */
namespace ObdaNo.Domain.Shared
{
    public enum UserType
    {
        Generic = 344,
        FactoryUser = 5752,
    }
}
