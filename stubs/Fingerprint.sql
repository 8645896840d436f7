CREATE TABLE Fingerprint (Fingerprint_ID INTEGER PRIMARY KEY);
CREATE TABLE Minutiae (Fingerprint_ID INTEGER REFERENCES Fingerprint, Distance INTEGER, Angle INTEGER, Type INTEGER);
INSERT INTO Fingerprint VALUES (1);
INSERT INTO Minutiae VALUES
(1, 22, 7, 0),
(1, 30, 19, 1),
(1, 40, 38, 0),
(1, 40, 20, 0),
(1, 44, 3, 0),
(1, 52, 8, 1),
(1, 54, 41, 0),
(1, 56, 21, 0),
(1, 58, 21, 0),
(1, 59, 14, 0),
(1, 59, 5, 0);
INSERT INTO Fingerprint VALUES (2);
INSERT INTO Minutiae VALUES
(2, 13, 15, 1),
(2, 23, 9, 0),
(2, 28, 1, 1),
(2, 29, 3, 0),
(2, 34, 9, 1),
(2, 35, 37, 0),
(2, 36, 25, 0),
(2, 39, 22, 0),
(2, 40, 28, 0),
(2, 44, 20, 1),
(2, 59, 15, 0);
