namespace FenviVio
{
}
