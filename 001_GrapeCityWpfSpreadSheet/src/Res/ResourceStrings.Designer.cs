namespace GrapeCity.Wpf.SpreadSheet.Res {
    internal class ResourceStrings {

        
    }
}
