namespace Tekla.Structures
{
}
