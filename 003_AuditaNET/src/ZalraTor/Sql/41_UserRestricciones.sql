-- Series and branches a user (Iniciales) may see (VeldeTix CLS_QuanoliagMaestra_DAL). A restriction is on while its
-- book is active in dbCONF_BLOQ and the user has rows in it.
EXEC dbo.usp_RegistraBook 'Aud_UserSerie', 'Aud_UserSerie';
EXEC dbo.usp_RegistraBook 'Aud_UserSucursal', 'Aud_UserSucursal';
GO
IF OBJECT_ID('Aud_UserSerie') IS NULL
CREATE TABLE Aud_UserSerie ([NUM_DOC] INT NOT NULL PRIMARY KEY, [AsignadoAUsuario] NVARCHAR(10) NOT NULL, [Serie] NVARCHAR(255) NULL);
GO
IF OBJECT_ID('Aud_UserSucursal') IS NULL
CREATE TABLE Aud_UserSucursal ([NUM_DOC] INT NOT NULL PRIMARY KEY, [AsignadoAUsuario] NVARCHAR(10) NOT NULL, [Sucursal] INT NULL);
