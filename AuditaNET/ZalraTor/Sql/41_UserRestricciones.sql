-- Series and branches a user (Iniciales) may see (VeldeTix CLS_gMaestra_DAL; tables in 20_Comprobantes.sql). A
-- restriction is on while its book is active in dbCONF_BLOQ and the user has rows in it.
EXEC dbo.usp_RegistraBook 'Aud_UserSerie', 'Aud_UserSerie';
EXEC dbo.usp_RegistraBook 'Aud_UserSucursal', 'Aud_UserSucursal';
