namespace Beldevo.Year_2020_Rep.DataTransService
{
    class Program
    {
        static void Main(string[] args)
        {
        }

    }
}
