namespace Common.Framework.Document
{
}
