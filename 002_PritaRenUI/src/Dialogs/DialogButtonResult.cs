// The screens also name a dialog's result DialogButtonResult.
global using DialogButtonResult = PritaRen.UI.Dialogs.DialogResult;
