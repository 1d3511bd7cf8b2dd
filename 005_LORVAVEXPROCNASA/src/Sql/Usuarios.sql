-- Users of the program (system database). CLS_USUARIO checks Login and Password here; Iniciales marks the user's rows.
IF OBJECT_ID('dbo.Usuarios') IS NULL
CREATE TABLE dbo.Usuarios (
    Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Login NVARCHAR(50) NOT NULL UNIQUE,
    Password NVARCHAR(100) NOT NULL,
    Nombre NVARCHAR(150) NULL,
    Iniciales NVARCHAR(10) NOT NULL
);
