/*
 * Plain record of a title, an image name and four description texts, with no logic of its own.
 */
namespace DORDAVIO.Model
{
    public class AhorroEnergia
    {
        public string Title { get; set; }
        public string ImageName { get; set; }
        public string Description { get; set; }
        public string Description1 { get; set; }
        public string Description2 { get; set; }
        public string Description3 { get; set; }
    }
}
