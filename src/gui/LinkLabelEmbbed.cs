namespace QuabeLix.gui
{

}
