// ERROR_TYPE, which the Api classes name, is ApiCore.RESULT_CODE_BASE under another name.
global using ERROR_TYPE = Caltenex.WebNetwork.ApiCore.RESULT_CODE_BASE;
