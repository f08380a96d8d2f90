namespace SOLTAZO.CommonModels
{
}
