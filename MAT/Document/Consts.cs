/*
 * Holds the resource names used to look up document item strings.
 */
namespace MAT.Document
{
    public static class Consts
    {
        public const string StringResource = "App.MAT.Document.DocumentItems";
        public const string DocumentItemRessource = "App.MAT.Data.GuiLayer.DocumentItems";
    }
}
