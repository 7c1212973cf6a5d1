namespace GeneralUI.Dialogs
{
    // CountryCodeUtils.cs and HtmlUtils.cs import this namespace but use no type from it; it only
    // has to exist.
}
